/*
 * Builds display entries for recently used layouts out of the parallel lists of an EAInfo. One
 * overload turns a single ID into one entry. The other turns a list of IDs into entries: IDs of
 * 1000 or more go through a LayoutID search for their image, and IDs under 50 are read as direct
 * list positions. An entry is marked Selected when its ID, or in one branch its list position,
 * equals the active layout ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DorreTia.Utility
{
    public class CustomDataObject
    {
        public int EAId { get; set; }
        public String Title { get; set; }
        public String ImageLocation { get; set; }
        public String Description { get; set; }
        public Boolean Selected { get; set; }
        public LayoutStatus status { get; set; }
        public Int32 LayoutID { get; set; }
        public string NarratorDescrption { get; set; } // for narrator

        public CustomDataObject()
        {

        }

        /// <summary>
        /// EAID is used directly as an index into the EAInfo lists when it is present and below
        /// imageCt. An EAID that is not in the list gives an empty object.
        /// </summary>
        public static CustomDataObject SetEARecentlyUse(EAInfo EA, int EAID, int activeLayoutID)
        {
            // Starts as a default object, so an ID missing from EA.EAID yields an entry with null
            // text fields instead of null.
            CustomDataObject customData = new CustomDataObject();
            // Indexing by EAID assumes the layout with that ID sits at the same position in every
            // EAInfo list.
            if (EA.EAID.Contains(EAID) && EAID < EA.imageCt)
            {
                customData = new CustomDataObject
                {
                    EAId = EAID,
                    Title = "",
                    ImageLocation = EA.EAImgPth[EAID],
                    Description = EA.LayoutID[EAID].ToString(),
                    NarratorDescrption = Path.GetFileNameWithoutExtension(EA.EAImgPth[EAID]),
                    status = EA.Status[EAID],
                    LayoutID = EA.LayoutID[EAID],
                    Selected = ((EAID == activeLayoutID) ? true : false)
                };
            }
            else if (EA.EAID.Contains(EAID))
            {
                //EAId not existed. get by LayoutID
                int index = EA.EAID.IndexOf(EAID);
                // Here the ID is found but lies at or past imageCt, so its position comes from
                // IndexOf, and EAId and Selected use that position rather than the ID; e.g. EAID
                // [0, 1, 1003] with imageCt 3 sends 1003 here and gives EAId 2.
                customData = new CustomDataObject
                {
                    EAId = index,
                    Title = "",
                    ImageLocation = EA.EAImgPth[index],
                    Description = EA.LayoutID[index].ToString(),
                    NarratorDescrption = Path.GetFileNameWithoutExtension(EA.EAImgPth[index]),
                    status = EA.Status[index],
                    LayoutID = EA.LayoutID[index],
                    Selected = ((index == activeLayoutID) ? true : false)
                };
            }

            return customData;
        }

        /// <summary>
        /// set RecentlyUse layout
        /// </summary>
        /// <param name="EA"></param>
        /// <param name="EAID"></param>
        /// <param name="activeLayoutID"></param>
        /// <returns></returns>
        public static List<CustomDataObject> SetEARecentlyUse(EAInfo EA, List<int> EAID, int activeLayoutID)
        {
            List<CustomDataObject> EARecentlyUse = new List<CustomDataObject>();
            int index = 99;
            String imagePath;
            foreach (var recent in EAID)
            {
                if (recent >= 1000)//customise layout
                {
                    // Reset to 99, the not-found marker checked below, for each custom ID so an
                    // earlier match's position cannot carry over to this one.
                    index = 99;
                    foreach (var layout in EA.LayoutID)
                    {
                        if (layout == recent)
                        {
                            // IndexOf returns the first position holding this value, which is the
                            // same one the loop just matched.
                            index = EA.LayoutID.IndexOf(layout);
                            break;
                        }
                    }
                    // With no matching layout the entry keeps an empty image path and empty
                    // narrator text, but it is still added with status Customized.
                    if (index == 99)
                    {
                        imagePath = "";
                    }
                    else
                    {
                        imagePath = EA.EAImgPth[index];
                    }
                    EARecentlyUse.Add(new CustomDataObject
                    {
                        EAId = recent,
                        Title = "",
                        ImageLocation = imagePath,
                        Description = recent.ToString(),
                        NarratorDescrption = Path.GetFileNameWithoutExtension(imagePath),
                        Selected = ((recent == activeLayoutID) ? true : false),
                        status = LayoutStatus.Customized,
                        LayoutID = recent
                    });

                }
                else
                {
                    // IDs from 50 to 999 add no entry, so the result can be shorter than the
                    // input; IDs below 50 are used directly as positions in the EA lists.
                    if (recent < 50)
                        EARecentlyUse.Add(new CustomDataObject
                        {
                            EAId = recent,
                            Title = "",
                            ImageLocation = EA.EAImgPth[recent],
                            Description = EA.LayoutID[recent].ToString(),
                            NarratorDescrption = Path.GetFileNameWithoutExtension(EA.EAImgPth[recent]), //for narrator
                            Selected = ((recent == activeLayoutID) ? true : false),
                            status = EA.Status[recent],
                            LayoutID = EA.LayoutID[recent]
                        });
                }
            }

            return EARecentlyUse;
        }
    }
}
