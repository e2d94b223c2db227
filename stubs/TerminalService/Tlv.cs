/*
 * Stand-in for the terminal service (not the real one): the readers' TLV data.
 */
using System.Collections.Generic;
using System.Linq;

namespace TerminalService
{
    public static class Tlv
    {
        /// <summary>
        /// Tag to value, both hex; with tagsOnly the bytes are a list of tags with no lengths or
        /// values.
        /// </summary>
        public static Dictionary<string, string> Decode(byte[] bytes, bool tagsOnly = false)
        {
            var tags = new Dictionary<string, string>();
            int i = 0;
            while (i < bytes.Length)
            {
                int start = i;
                if ((bytes[i++] & 0x1F) == 0x1F)
                {
                    while (i < bytes.Length && (bytes[i++] & 0x80) != 0)
                    {
                    }
                }
                var tag = Service.Hex(bytes.Skip(start).Take(i - start));
                if (tagsOnly)
                {
                    tags[tag] = "";
                    continue;
                }
                if (i >= bytes.Length)
                    break;
                int length = bytes[i++];
                if ((length & 0x80) != 0)
                {
                    int count = length & 0x7F;
                    for (length = 0; count-- > 0 && i < bytes.Length;)
                        length = length << 8 | bytes[i++];
                }
                tags[tag] = Service.Hex(bytes.Skip(i).Take(length));
                i += length;
            }
            return tags;
        }

        public static byte[] Encode(Dictionary<string, string> tags)
        {
            var bytes = new List<byte>();
            foreach (var tag in tags)
            {
                var value = Service.FromHex(tag.Value);
                bytes.AddRange(Service.FromHex(tag.Key));
                if (value.Length >= 0x80)
                    bytes.AddRange(value.Length > 0xFF ? new byte[] { 0x82, (byte)(value.Length >> 8) } : new byte[] { 0x81 });
                bytes.Add((byte)value.Length);
                bytes.AddRange(value);
            }
            return bytes.ToArray();
        }
    }
}
