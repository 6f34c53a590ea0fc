/*
 * Resolves semicolon-separated category strings in two ways: an instance built from AppInfo
 * entries maps profile names to profile ids, and a static table maps fixed category names to an
 * ActionCategory. Both split on ';' and match each piece exactly, without trimming, so "A; B"
 * looks up " B" with its leading space.
 */
using System.Collections.Generic;
using JalraRix.DPeM.Broker.Metadata.IO;

namespace JalraRix.DPeM.Broker
{
    class ActionCategoryParser
    {
        private IDictionary<string, string> _appNameToGuidMap = new Dictionary<string, string>();

        public ActionCategoryParser(List<AppInfo> appInfos)
        {
            foreach (AppInfo appInfo in appInfos)
            {
                // Add throws on a repeated ProfileName, so every AppInfo in the list must carry a
                // distinct profile name.
                _appNameToGuidMap.Add(appInfo.ProfileName, appInfo.ProfileId);
            }
        }

        /// <summary>
        /// Known names yield ids in input order, unknown names are dropped, and a repeated name
        /// repeats its id, so "X;Y;X" with X and Y known gives three ids.
        /// </summary>
        public IList<string> ParseAppGuidList(string categories)
        {
            IList<string> guids = new List<string>();

            if (categories != "")
            {
                string[] categoryList = categories.Split(';');
                string guid;

                foreach (string category in categoryList)
                {
                    if (_appNameToGuidMap.TryGetValue(category, out guid))
                    {
                        guids.Add(guid);
                    }
                }
            }

            return guids;
        }

        /// <summary>
        /// The first known name wins: "Foo;Other Actions;Windows Actions" returns OtherActions, and
        /// empty input or no match gives Unknown.
        /// </summary>
        public static ActionCategory ParseCategoryId(string categories)
        {
            if (categories != "")
            {
                string[] categoryList = categories.Split(';');
                ActionCategory categoryId;

                foreach (string category in categoryList)
                {
                    if (_categoryNameToIdMap.TryGetValue(category, out categoryId))
                    {
                        return categoryId;
                    }
                }

            }

            return ActionCategory.Unknown;
        }


        private static IDictionary<string, ActionCategory> _categoryNameToIdMap = new Dictionary<string, ActionCategory>()
        {
            { "Windows Actions", ActionCategory.WindowsActions},
            { "Productivity Actions", ActionCategory.ProductivityActions},
            { "Multimedia Actions", ActionCategory.MultimediaActions},
            { "Other Actions", ActionCategory.OtherActions}
        };
    }
}
