using FASTER.Data.Caching;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;

namespace FASTER.Data.Caching.Example
{
    /// <summary>
    /// Usage: [--sliding] KEY VALUE [KEY VALUE ...]. Adds each pair through DataCache, then prints
    /// each key, again halfway through the setting's minutes and once they have passed, and once
    /// more after Remove.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            bool sliding = args.Length > 0 && args[0] == "--sliding";
            List<string> keys = new List<string>();

            for (int i = sliding ? 1 : 0; i < args.Length; i += 2)
            {
                // A last KEY with no VALUE goes to Add with a null value.
                DataCache.Add(args[i], i + 1 < args.Length ? args[i + 1] : null, sliding);
                if (!keys.Contains(args[i]))
                    keys.Add(args[i]);
            }

            Print("added", keys);

            int minutes = 0;
            Int32.TryParse(ConfigurationManager.AppSettings["CacheExpirationTime"], out minutes);
            // Reading the keys halfway restarts a sliding window, not an absolute expiry.
            Thread.Sleep(minutes * 30000);
            Print("after " + (minutes * 30) + " seconds", keys);
            Thread.Sleep(minutes * 30000 + 1000);
            Print("after " + (minutes * 60 + 1) + " seconds", keys);

            foreach (string key in keys)
                DataCache.Remove(key);
            Print("removed", keys);
        }

        private static void Print(string title, List<string> keys)
        {
            Console.WriteLine(title + ":");
            foreach (string key in keys)
                Console.WriteLine("  " + key + " = " + (DataCache.Get(key) ?? "(none)") + ", exists: " + DataCache.Exists(key));
        }
    }
}
