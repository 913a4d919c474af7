/*
 * Base for the add-in's events. It adds location names and two formatting helpers: TranslateLevel
 * turns 3 into "level3", and TranslateSize converts bytes to kilobytes rounded up, so 1025 becomes
 * 2 and 0 stays 0.
 */
using System;

namespace FenteVik.Pip.Events
{
    public class AmpliOtlEvent : AmpliEvent
    {
        public static readonly string OTL_LOCATION_MAIN_SCREEN = "main screen";
        public static readonly string OTL_LOCATION_POPPED_OUT = "popped out";
        public static readonly string OTL_LOCATION_SIDE_BY_SIDE = "side by side";

        public AmpliOtlEvent(string name) : base(name){}

        protected string TranslateLevel(int level)
        {
            return "level" + level;
        }

        protected long TranslateSize(long size)
        {
            return (long)Math.Ceiling(size / 1024.0);
        }
    }
}
