using System.Collections.Generic;

namespace PelvatraCommon
{
    /// <summary>
    /// An event ID filter in the Windows form "1,3,5-99,-76": IDs and ranges separated by commas,
    /// a leading minus excluding the ID or range. Blank entries are ignored.
    /// </summary>
    public class IdFilter
    {
        public class item
        {
            public bool bExclude { get; set; }
            public int from { get; set; }
            public int to { get; set; }
        }

        public List<item> Ids { get; private set; }

        public IdFilter(string filter)
        {
            Ids = new List<item>();

            foreach (string token in (filter ?? string.Empty).Split(','))
            {
                string s = token.Trim();
                if (s.Length == 0)
                    continue;

                bool bExclude = s.StartsWith("-");
                if (bExclude)
                    s = s.Substring(1).Trim();

                string[] range = s.Split('-');
                int from, to;
                if (range.Length == 1 && int.TryParse(range[0].Trim(), out from))
                    to = from;
                else if (range.Length != 2 || !int.TryParse(range[0].Trim(), out from) || !int.TryParse(range[1].Trim(), out to))
                    throw new MyUserException("Invalid event ID filter: {0}", filter);

                Ids.Add(new item { bExclude = bExclude, from = from, to = to });
            }
        }
    }
}
