using System;
using System.Collections.Generic;
using System.Reflection;

namespace Play
{
    /// <summary>
    /// Where the game's server calls go: ServerlessManager's str*CtrlURL inspector fields get BASE + "/" + a path per field
    /// (the field name without "str" and "CtrlURL", lower-case). The base comes from the command-line option
    /// "--server URL" (or "--server=URL"), else from the environment variable LITTLEMAGE_SERVER. Empty leaves every
    /// URL empty: the game then runs offline, as its code handles a failed request.
    /// </summary>
    public static class ServerSetting
    {
        public const string EnvironmentVariable = "LITTLEMAGE_SERVER";
        public const string Option = "--server";

        /// <summary>The base URL from the arguments or the environment ("" when none). The option is removed from
        /// <paramref name="rest"/>, which keeps the other arguments in order.</summary>
        public static string FromArgs(string[] args, out string[] rest)
        {
            string found = null;
            var others = new List<string>();
            for (int i = 0; i < (args == null ? 0 : args.Length); i++)
            {
                string a = args[i];
                if (a == Option)
                {
                    if (i + 1 >= args.Length)
                        throw new ArgumentException("--server needs a URL, e.g. --server http://127.0.0.1:8080");
                    found = args[++i];
                }
                else if (a.StartsWith(Option + "=", StringComparison.Ordinal))
                    found = a.Substring(Option.Length + 1);
                else
                    others.Add(a);
            }
            rest = others.ToArray();
            return found ?? FromEnvironment();
        }

        public static string FromEnvironment()
        {
            return Environment.GetEnvironmentVariable(EnvironmentVariable) ?? string.Empty;
        }

        /// <summary>The URL fields of ServerlessManager (public string fields named str...CtrlURL).</summary>
        public static IEnumerable<FieldInfo> UrlFields()
        {
            foreach (FieldInfo f in typeof(ServerlessManager).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.FieldType == typeof(string) && f.Name.StartsWith("str", StringComparison.Ordinal)
                    && f.Name.EndsWith("CtrlURL", StringComparison.Ordinal))
                    yield return f;
            }
        }

        /// <summary>strUserInfomationCtrlURL -> "userinfomation".</summary>
        public static string PathOf(string fieldName)
        {
            string s = fieldName;
            if (s.StartsWith("str", StringComparison.Ordinal)) s = s.Substring(3);
            if (s.EndsWith("CtrlURL", StringComparison.Ordinal)) s = s.Substring(0, s.Length - "CtrlURL".Length);
            return s.ToLowerInvariant();
        }

        /// <summary>The full URL of one field for a base ("" when the base is empty).</summary>
        public static string UrlOf(string baseUrl, string fieldName)
        {
            if (string.IsNullOrWhiteSpace(baseUrl))
                return string.Empty;
            return baseUrl.TrimEnd('/') + "/" + PathOf(fieldName);
        }

        /// <summary>Sets every str*CtrlURL field of the manager from the base URL.</summary>
        public static void Apply(ServerlessManager manager, string baseUrl)
        {
            foreach (FieldInfo f in UrlFields())
                f.SetValue(manager, UrlOf(baseUrl, f.Name));
        }
    }
}
