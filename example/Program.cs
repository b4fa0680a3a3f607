// The example host program: builds the scene, runs the first frames, then one command a line from
// standard input. Options: --resources DIR, --prefs FILE, --cloud DIR, --seed N, --no-ads.
using System;
using System.Globalization;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Parses the options, builds the scene, runs the start frames, then hands each line of
        /// standard input to Host.Run; it returns 2 on bad options and 0 otherwise.
        /// </summary>
        public static int Main(string[] parArgs)
        {
            SceneOptions locOptions = new SceneOptions();
            try
            {
                // An option that takes a value consumes the next word through ++i; a missing value
                // throws IndexOutOfRangeException and a non-numeric seed a FormatException, both
                // caught below.
                for (int i = 0; i < parArgs.Length; i++)
                {
                    switch (parArgs[i])
                    {
                        case "--resources": locOptions.ResourcesFolder = parArgs[++i]; break;
                        case "--prefs": locOptions.PrefsFile = parArgs[++i]; break;
                        case "--cloud": locOptions.CloudFolder = parArgs[++i]; break;
                        case "--seed": locOptions.Seed = int.Parse(parArgs[++i], CultureInfo.InvariantCulture); break;
                        case "--no-ads": locOptions.NoAds = true; break;
                        default: throw new ArgumentException(parArgs[i]);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, an unknown option included, prints the usage to standard error and
                // exits before the scene is built.
                Console.Error.WriteLine("usage: Example [--resources DIR] [--prefs FILE] [--cloud DIR] [--seed N] [--no-ads]");
                return 2;
            }

            Scene.Build(locOptions);
            Host locHost = new Host(Console.Out);
            locHost.Start();
            string locLine;
            // Stops at the end of input, or when Run returns false for `quit`.
            while ((locLine = Console.ReadLine()) != null && locHost.Run(locLine))
            {
            }
            return 0;
        }
    }
}
