/*
 * Collects the layouts for the currently selected monitor into parallel lists and resolves each
 * layout's preview image path. The constructor places a fixed empty entry at position 0. It then
 * walks the horizontal or vertical layout dictionary, chosen by that monitor's orientation string,
 * and appends the ID, image path, status, window count and an unselected flag at the same position
 * in every list. getImgPath returns a built-in image from the application folder, a custom layout
 * image from the user profile, a shared overlap image, or an empty string.
 */
using DorreTia.Monitor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DorreTia.Utility
{
    public class EAInfo
    {
        /// <summary>
        /// These lists are filled in step and stay equal in length, so one position identifies the
        /// same layout in all of them.
        /// </summary>
        public List<int> EAID;
        public List<string> EAImgPth;
        public int imageCt;
        public List<bool> Selected;
        public List<LayoutStatus> Status;
        public List<int> WindowCt;
        public List<int> LayoutID;
        public EAInfo(string root)
        {
            EAID = new List<int>();
            EAImgPth = new List<string>();
            Selected = new List<bool>();
            Status = new List<LayoutStatus>();
            WindowCt = new List<int>();
            LayoutID = new List<int>();

            int monitorIndex = ClassMonitorInfo.GetInstance().iCurrentMonitorSelectIndex;

            // Empty
            EAID.Add(0);
            // root is joined by plain concatenation, so it needs its own trailing separator.
            EAImgPth.Add(root + @"EA-0.png");
            Selected.Add(false);
            Status.Add(LayoutStatus.None);
            WindowCt.Add(0);
            LayoutID.Add(0);

            // Any orientation string without "Horizontal" selects the vertical dictionary.
            Dictionary<string, EADataObject> EAObject = ClassEASetting.layoutOrientation[monitorIndex].Contains("Horizontal") ? EADataDictionary.EADataDic_H : EADataDictionary.EADataDic_V;
            // Normal layout EA
            foreach (var result in EAObject)
            {
                EADataObject item = result.Value;

                // EA UI Index ID
                EAID.Add(item.LayoutID);

                // Image Path
                EAImgPth.Add(getImgPath(item.LayoutID, ClassEASetting.layoutOrientation[monitorIndex]));

                // False
                Selected.Add(false);

                // Update the lock-free or lock status of EA UI images
                Status.Add(item.Status);

                // Window count
                int ctWindow = ClassEAData.GetWindowCount(item.LayoutID);
                WindowCt.Add(ctWindow);

                // Layout ID
                LayoutID.Add(item.LayoutID);
            }

            // Counts the empty entry too; a dictionary with three layouts gives 4.
            imageCt = LayoutID.Count();
        }

        /// <summary>
        /// return custimize layout image
        /// </summary>
        /// <param name="LayoutID"></param>
        /// <param name="layoutOrientation"></param>
        /// <returns></returns>
        public static string getImgPath(int LayoutID, string layoutOrientation)
        {
            string path = "";
            Dictionary<string, EADataObject> EAObject = EADataDictionary.EADataDic_H; //Horizontal

            // A null or empty orientation is logged and falls back to the horizontal dictionary.
            if (!String.IsNullOrEmpty(layoutOrientation))
                EAObject = layoutOrientation.Contains("Horizontal") ? EADataDictionary.EADataDic_H : EADataDictionary.EADataDic_V;
            else
                Logger.LogLine(LogLevel.Official, "EAP getImgPath but layout null. Default use horizontal");

            foreach (var result in EAObject)
            {
                EADataObject EAobject = result.Value;

                //get custom layout
                List<CustLayout> custLayouts = EVRANOUserSettings.getCustLayouts();

                if (LayoutID == EAobject.LayoutID)
                {
                    // Layouts above 49 are looked up among the user's custom layouts; if none has
                    // this ID, nothing is returned here and the method ends with an empty string
                    // unless a later entry matches.
                    if (EAobject.LayoutID > 49)
                    {
                        //customize EA layout
                        var _custLayouts = custLayouts.Where(data => data.ID == EAobject.LayoutID);
                        if (_custLayouts != null && _custLayouts.ToList().Count > 0)
                        {
                            CustLayout custLayout = _custLayouts.FirstOrDefault();

                            if (custLayout != null && custLayout.Overlap == false)
                            {
                                // An orientation holding neither word returns nothing here, so the
                                // loop goes on to the next entry.
                                if (layoutOrientation.Contains("Horizontal"))
                                {
                                    path = ProgramDataHandler.UserProfilePth + @"\EA" + @"\EAlayoutImgHorizontal\" + "EA-" + $"{LayoutID}" + ".png";
                                    return path;
                                }
                                else if (layoutOrientation.Contains("Vertical"))
                                {
                                    path = ProgramDataHandler.UserProfilePth + @"\EA" + @"\EAlayoutImgVertical\" + "EA-" + $"{LayoutID}" + ".png";
                                    return path;
                                }
                            }
                            else
                            {
                                path = AppDomain.CurrentDomain.BaseDirectory + layoutOrientation + "EA-Overlap.png";
                                return path;
                            }
                        }
                    }
                    else
                    {
                        // The orientation string serves as a relative folder under the application
                        // directory; e.g. ID 3 with "Horizontal\" gives
                        // <BaseDirectory>Horizontal\EA-3.png.
                        path = AppDomain.CurrentDomain.BaseDirectory + @"" + layoutOrientation + "EA-" + $"{LayoutID}" + ".png";
                        return path;
                    }
                }
            }
            return "";
        }
    }
}
