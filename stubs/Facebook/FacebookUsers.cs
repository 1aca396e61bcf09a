// Part of the Facebook SDK stand-in: the configured user, ids and tokens derived from names (the PlayFab stand-in reads tokens back through this).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Facebook.Unity
{
    static class FacebookUsers
    {
        /// <summary>GAME_FACEBOOK_USER, or null when unset.</summary>
        internal static string Configured
        {
            get { string n = Environment.GetEnvironmentVariable("GAME_FACEBOOK_USER"); return string.IsNullOrEmpty(n) ? null : n; }
        }

        internal static List<string> Friends()
        {
            var list = new List<string>();
            foreach (string n in (Environment.GetEnvironmentVariable("GAME_FACEBOOK_FRIENDS") ?? "").Split(','))
                if (n.Trim().Length > 0) list.Add(n.Trim());
            return list;
        }

        /// <summary>A 15-digit id fixed by the name.</summary>
        internal static string IdOf(string name)
        {
            ulong h = BitConverter.ToUInt64(SHA256.HashData(Encoding.UTF8.GetBytes(name)), 0);
            return "10" + (h % 10000000000000UL).ToString("D13");
        }

        internal static string TokenOf(string name) { return "EAAG" + Convert.ToHexString(Encoding.UTF8.GetBytes(name)); }

        /// <summary>The user a token was issued to, or null for a token this stand-in did not issue.</summary>
        internal static string NameOfToken(string token)
        {
            if (token == null || !token.StartsWith("EAAG")) return null;
            try { return Encoding.UTF8.GetString(Convert.FromHexString(token.Substring(4))); }
            catch (FormatException) { return null; }
        }
    }
}
