/*
 * Runs a one-shot event as a demo: an optional first argument replaces the extraction path, two
 * subscribers are added and one removed, then the event fires with the full path. A second fire
 * and a late subscription show the fire-once behaviour the tests expect.
 */
using System;
using System.IO;
using MRDX.Base.ExtractDataBin.Interface;

namespace MRDX.Base.ExtractDataBin.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length > 0)
                IExtractDataBin.ExtractedPath = args[0];

            var extractComplete = new OneTimeEvent<string>();
            extractComplete.Subscribe(path => Console.WriteLine("early subscriber: " + path));
            Action<string> removed = path => Console.WriteLine("removed subscriber: " + path);
            extractComplete.Subscribe(removed);
            extractComplete.Unsubscribe(removed);

            extractComplete.Fire(Path.GetFullPath(IExtractDataBin.ExtractedPath));
            // The tests expect this second fire to be ignored and the late subscriber to receive
            // the first path.
            extractComplete.Fire("ignored");
            extractComplete.Subscribe(path => Console.WriteLine("late subscriber: " + path));
        }
    }
}
