/*
 * Stand-in for the host SDK (not the real one): frames as the reader sends them, TLV decoding and
 * encoding, and small text helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IDTechSDK
{
    /// <summary>
    /// Frames are a command byte, a second byte, a big-endian two-byte length and then the data;
    /// readP2Frame rejects a frame whose length field disagrees with its size, so 02 08 00 01 01
    /// passes and 02 08 00 02 01 fails. TLV bytes become a dictionary of upper-case hex tags and
    /// values, read with multi-byte tags and long-form lengths, and encodeTags turns such a
    /// dictionary back into bytes, writing each length in one to three bytes.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// A frame: command, sub-command or status, two bytes of length (high first), then the data.
        /// The flag is part of the host's signature; frames made here carry no checksum.
        /// </summary>
        public static byte[] grsiP2Command(byte command, byte subCommand, byte[] data = null, bool flag = false)
        {
            data = data ?? new byte[0];
            var frame = new byte[4 + data.Length];
            frame[0] = command;
            frame[1] = subCommand;
            frame[2] = (byte)(data.Length >> 8);
            frame[3] = (byte)data.Length;
            Array.Copy(data, 0, frame, 4, data.Length);
            return frame;
        }

        public static bool readP2Frame(byte[] frame, out byte command, out byte status, out byte[] data)
        {
            command = status = 0;
            data = null;
            if (frame == null || frame.Length < 4 || frame.Length != 4 + (frame[2] << 8 | frame[3]))
                return false;
            command = frame[0];
            status = frame[1];
            data = frame.Skip(4).ToArray();
            return true;
        }

        /// <summary>
        /// Decodes TLV data into tag and value as upper-case hex. With includeTemplates the tags
        /// inside a constructed tag are added as well.
        /// </summary>
        public static Dictionary<string, string> processTLVUnencrypted(byte[] tlv, bool includeTemplates)
        {
            var tags = new Dictionary<string, string>();
            int i = 0;
            while (i < tlv.Length)
            {
                int start = i;
                bool constructed = (tlv[i] & 0x20) != 0;
                if ((tlv[i++] & 0x1F) == 0x1F)
                {
                    while (i < tlv.Length && (tlv[i] & 0x80) != 0)
                        i++;
                    i++;
                }
                string tag = ToHex(tlv, start, i - start);
                if (i >= tlv.Length)
                    break;
                int length = tlv[i++];
                if ((length & 0x80) != 0)
                {
                    int count = length & 0x7F;
                    length = 0;
                    for (int n = 0; n < count && i < tlv.Length; n++)
                        length = length << 8 | tlv[i++];
                }
                if (i + length > tlv.Length)
                    break;
                var value = new byte[length];
                Array.Copy(tlv, i, value, 0, length);
                tags[tag] = ToHex(value, 0, length);
                if (includeTemplates && constructed)
                {
                    foreach (var inner in processTLVUnencrypted(value, true))
                        tags[inner.Key] = inner.Value;
                }
                i += length;
            }
            return tags;
        }

        public static byte[] encodeTags(Dictionary<string, string> tags)
        {
            var bytes = new List<byte>();
            foreach (var tag in tags)
            {
                var value = FromHex(tag.Value);
                bytes.AddRange(FromHex(tag.Key));
                if (value.Length < 0x80)
                {
                    bytes.Add((byte)value.Length);
                }
                else if (value.Length <= 0xFF)
                {
                    bytes.Add(0x81);
                    bytes.Add((byte)value.Length);
                }
                else
                {
                    bytes.Add(0x82);
                    bytes.Add((byte)(value.Length >> 8));
                    bytes.Add((byte)value.Length);
                }
                bytes.AddRange(value);
            }
            return bytes.ToArray();
        }

        public static byte[] EncodeStringToBytes(string text)
        {
            return text == null ? new byte[0] : Encoding.ASCII.GetBytes(text);
        }

        public static string[] Split(string text, char separator)
        {
            return text.Split(separator);
        }

        private static string ToHex(byte[] bytes, int start, int count)
        {
            return BitConverter.ToString(bytes, start, count).Replace("-", "");
        }

        private static byte[] FromHex(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }
    }
}
