/*
 * Stand-in for the PAE program (not the real one): the PAE service calls are answered by the
 * terminal-service stand-in, so this only runs until it is ended.
 */
using System;
using System.Threading;

namespace PaeService
{
    public static class Program
    {
        public static void Main()
        {
            Console.WriteLine("PAE program stand-in running");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
