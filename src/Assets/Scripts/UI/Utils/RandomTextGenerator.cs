/*
 * Builds random strings of uppercase letters and digits. Each character is drawn on its own from
 * one shared static Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.UI.Utils {
    public class RandomTextGenerator
    {
        private static Random random = new Random();

        public static string RandomString(int length)
        {
            IEnumerable<string> source = Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length);
            // Each repeated copy of the alphabet yields one character, so a length of zero gives
            // an empty string and a negative length makes Enumerable.Repeat throw.
            return new string(source.Select((string s) => s[random.Next(s.Length)]).ToArray());
        }
    }
}
