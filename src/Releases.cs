/*
 * Shapes for deserializing the releases JSON. Each Releases entry holds a date and an array of
 * ReleaseItem, whose type and name Downloader reads to list iOS versions.
 */
using System;

namespace iTunesCleanup
{
    public class Releases
    {
        public DateTime? date
        {
            get;
            set;
        }

        public ReleaseItem[] releases
        {
            get;
            set;
        }
    }

    public class ReleaseItem
    {
        public string name
        {
            get;
            set;
        }

        public DateTime date
        {
            get;
            set;
        }

        public int count
        {
            get;
            set;
        }

        public string type
        {
            get;
            set;
        }
    }
}
