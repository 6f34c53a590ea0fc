/*
 * Derives facts about a monitor from its model name and maps model categories to the Menu entries
 * they support. Each parser takes the text before the first run of digits as the category prefix,
 * using the first four digits of the name to find where that prefix ends. getDefaultFuncOrder and
 * getTotalSupportFunc test the prefix against every code in CategoryType, in array order, and
 * merge the matching DefaultModel_ or Model_ arrays into one list without duplicates. Other
 * helpers read screen size and year from digit positions, expand the prefix to a display name and
 * test for the UP series.
 */
using Personalize;
using System;
using System.Collections.Generic;
using System.Linq;
using DorreTia.Monitor;

namespace DorreTia.Utility
{
    public class MonitorCategoryTable
    {
        public static string[] totalFuncs = new string[]
        {
            "lbBrightnessAndContrast",
            "Color",
            "Display",
            "EasyArrange",
            "Gaming",
            "KVM",
            "Audio",
            "WebCam"
        };

        /// <summary>
        /// Order matters: categories are tested in this order by substring, so a prefix that holds
        /// two codes lists the earlier code's menus first. "AW" contains none of the single-letter
        /// codes, so only its own entry matches it.
        /// </summary>
        public static string[] CategoryType = new string[]
        {
            "C",
            "U",
            "P",
            "E",
            "S",
            "G",
            "AW"
        };

        /// <summary>
        /// Looked up only by exact prefix in GetModelType, so combined prefixes such as "SE" and
        /// "UP" need their own keys.
        /// </summary>
        public static Dictionary<string, string> CategoryFullName = new Dictionary<string, string>()
        {
            {"D", "LowCose"},
            {"S", "Consumer"},
            {"E", "Entry"},
            {"SE", "Consumer"},
            {"MR", "Medical Review"},
            {"U", "GarteVan"},
            {"P", "Professinal"},
            {"UP", "GarteVan Professinal"},
            {"C", "C-Series"},
            {"G", "Gaming"},
            {"AW", "Cyberel"}
        };

        /// <summary>
        /// DefaultModel_ arrays hold the default set per category and are returned by
        /// getDefaultFunc. The Model_ arrays below hold the supported set, are returned by
        /// getSupportFunc, and differ for P, E and S.
        /// </summary>
        public static Menu[] DefaultModel_C = new Menu[]
        {
            Menu.Brightness,
            Menu.Color,
            Menu.Display,
            Menu.EasyArrangement,
            Menu.KVM
        };
        public static Menu[] DefaultModel_U = new Menu[]
        {
            Menu.Brightness,
            Menu.Color,
            Menu.Display,
            Menu.EasyArrangement,
            Menu.KVM
        };
        public static Menu[] DefaultModel_P = new Menu[]
        {
            Menu.Brightness,
            Menu.Color,
            Menu.Display,
            Menu.EasyArrangement,
            Menu.KVM
        };
        public static Menu[] DefaultModel_E = new Menu[]
        {
            Menu.Brightness,
            Menu.Color,
            Menu.Display,
            Menu.EasyArrangement,
            Menu.KVM
        };
        public static Menu[] DefaultModel_S = new Menu[]
        {
            Menu.Brightness,
            Menu.Color,
            Menu.Display,
            Menu.EasyArrangement,
            Menu.Gaming
        };
        public static Menu[] DefaultModel_G = new Menu[]
        {
            Menu.Brightness,
            Menu.Color,
            Menu.Display,
            Menu.EasyArrangement,
            Menu.Gaming
        };
        public static Menu[] DefaultModel_AW = new Menu[]
        {
            Menu.Brightness,
            Menu.Color,
            Menu.Display,
            Menu.EasyArrangement
        };

        public static Menu[] Model_C = new Menu[]
        {
            Menu.Brightness,
            Menu.Color,
            Menu.Display,
            Menu.EasyArrangement,
            Menu.KVM
        };
        public static Menu[] Model_U = new Menu[]
        {
            Menu.Brightness,
            Menu.Color,
            Menu.Display,
            Menu.EasyArrangement,
            Menu.KVM
        };
        public static Menu[] Model_P = new Menu[]
        {
            Menu.Brightness,
            Menu.Color,
            Menu.Display,
            Menu.EasyArrangement
        };
        public static Menu[] Model_E = new Menu[]
        {
            Menu.Brightness,
            Menu.Color,
            Menu.Display,
            Menu.EasyArrangement
        };
        public static Menu[] Model_S = new Menu[]
        {
            Menu.Brightness,
            Menu.Color,
            Menu.Display,
            Menu.EasyArrangement
        };
        public static Menu[] Model_G = new Menu[]
        {
            Menu.Brightness,
            Menu.Color,
            Menu.Display,
            Menu.EasyArrangement,
            Menu.Gaming
        };
        public static Menu[] Model_AW = new Menu[]
        {
            Menu.Brightness,
            Menu.Color,
            Menu.Display,
            Menu.EasyArrangement
        };

        /// <summary>
        /// Returns the shared static array, not a copy, so a caller that writes into it changes the
        /// table for everyone. Any code not in the switch, including "SE" or "UP", gives null.
        /// </summary>
        public static Menu[] getSupportFunc(string cat)
        {
            Menu[] ret = null;

            switch (cat)
            {
                case "C":
                    ret = Model_C;
                    break;
                case "U":
                    ret = Model_U;
                    break;
                case "P":
                    ret = Model_P;
                    break;
                case "E":
                    ret = Model_E;
                    break;
                case "S":
                    ret = Model_S;
                    break;
                case "G":
                    ret = Model_G;
                    break;
                case "AW":
                    ret = Model_AW;
                    break;
                default:
                    break;
            }

            return ret;
        }

        public static Menu[] getDefaultFunc(string cat)
        {
            Menu[] ret = null;

            switch (cat)
            {
                case "C":
                    ret = DefaultModel_C;
                    break;
                case "U":
                    ret = DefaultModel_U;
                    break;
                case "P":
                    ret = DefaultModel_P;
                    break;
                case "E":
                    ret = DefaultModel_E;
                    break;
                case "S":
                    ret = DefaultModel_S;
                    break;
                case "G":
                    ret = DefaultModel_G;
                    break;
                case "AW":
                    ret = DefaultModel_AW;
                    break;
                default:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Example "SE1234AB": the digits are "1234", found at index 2, so the prefix is "SE". E is
        /// checked before S, so E's defaults (Brightness, Color, Display, EasyArrangement, KVM)
        /// come first and S adds only Gaming, giving six values cast to int.
        /// </summary>
        public static List<int> getDefaultFuncOrder(string ModelName)
        {
            List<int> ret = new List<int>();
            // Only the first four digits are kept, so "UP1234567" searches for "1234" and gets the
            // prefix "UP". If the digits in the name are not contiguous, the four-digit string may
            // not be found: IndexOf returns -1 and Substring throws. A name without digits gives
            // an empty prefix that matches no code.
            string x = new string(ModelName.Where(char.IsDigit).ToArray());
            if (x.Length > 4) x = x.Substring(0, 4);
            int yy = ModelName.IndexOf(x, StringComparison.Ordinal);
            string cate = ModelName.Substring(0, yy);

            foreach (var item in CategoryType)
            {
                if (cate.Contains(item))
                {
                    var defaultOrder = getDefaultFunc(item);
                    if (defaultOrder != null)
                    {
                        foreach(var order in defaultOrder)
                        {
                            if (!ret.Contains((int)order))
                                ret.Add((int)order);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Same prefix parsing as getDefaultFuncOrder, but it merges the Model_ arrays. For
        /// "SE1234AB", E yields Brightness, Color, Display and EasyArrangement and S adds nothing,
        /// so the result has four values.
        /// </summary>
        public static List<int> getTotalSupportFunc(string ModelName)
        {
            List<int> ret = new List<int>();
            string x = new string(ModelName.Where(char.IsDigit).ToArray());
            if (x.Length > 4) x = x.Substring(0, 4);
            int yy = ModelName.IndexOf(x, StringComparison.Ordinal);
            string cate = ModelName.Substring(0, yy);

            foreach(var item in CategoryType)
            {
                if (cate.Contains(item))
                {
                    Menu[] Funcs = getSupportFunc(item);
                    if (Funcs != null)
                    {
                        foreach(var func in Funcs)
                        {
                            if (!ret.Contains((int)func))
                                ret.Add((int)func);
                        }
                    }
                }
            }
            
            return ret;
        }

        /// <summary>
        /// Returns the display name when the prefix is a key in CategoryFullName, otherwise the
        /// bare prefix. Unlike its siblings, this IndexOf call uses culture-sensitive comparison.
        /// </summary>
        public static string GetModelType(string ModelName)
        {
            List<Menu> ret = new List<Menu>();
            var text = new string(ModelName.Where(char.IsDigit).ToArray());
            if (text.Length > 4) text = text.Substring(0, 4);
            int index = ModelName.IndexOf(text);
            string category = ModelName.Substring(0, index);

            if (CategoryFullName.ContainsKey(category))
                return CategoryFullName[category];
            else
                return category;
        }

        /// <summary>
        /// Returns only the prefix, for example "AW" for "AW1234B". It throws in the same way when
        /// the digits cannot be located.
        /// </summary>
        public static string GetModelSeires(string ModelName)
        {
            var text = new string(ModelName.Where(char.IsDigit).ToArray());
            if (text.Length > 4) text = text.Substring(0, 4);
            int index = ModelName.IndexOf(text, StringComparison.Ordinal);
            string category = ModelName.Substring(0, index);
            return category;
        }

        /// <summary>
        /// Keeps the prefix, up to four digits and one more character if there is one. For
        /// "U1234AB" the end is 1+4+1 = 6, giving "U1234A". For "U1234" the end of 6 exceeds the
        /// length of 5, so it falls back to 5 and returns the whole name.
        /// </summary>
        public static string GetModel(string ModelName)
        {
            var text = new string(ModelName.Where(char.IsDigit).ToArray());
            if (text.Length > 4) text = text.Substring(0, 4);
            int index = ModelName.IndexOf(text, StringComparison.Ordinal);
            int modelLastIndex = index + text.Length + 1;
            if (ModelName.Length < modelLastIndex)
                modelLastIndex = index + text.Length;
            string model = ModelName.Substring(0, modelLastIndex);
            return model;
        }

        /// <summary>
        /// Reads the first two digits of the name, so "U1234AB" gives 12. A name with fewer than
        /// two digits, an empty name or a null name all end in -1; the first and last get there
        /// through the catch.
        /// </summary>
        public static int GetScreenSize(string ModelName)
        {
            try
            {
                if (ModelName.Length > 0)
                {
                    var text = new string(ModelName.Where(char.IsDigit).ToArray());
                    var result = text.Substring(0, 2);
                    var size = Convert.ToInt32(result);
                    return size;
                }
            }
            catch
            {

            }
            return -1;
        }


        /// <summary>
        /// Reads the third and fourth digits, so "U1234AB" gives 34; a name with fewer than four
        /// digits returns -1.
        /// </summary>
        public static int GetModelYear(string ModelName)
        {
            try
            {
                if (ModelName.Length > 0)
                {
                    var text = new string(ModelName.Where(char.IsDigit).ToArray());
                    var result = text.Substring(2, 2);
                    var size = Convert.ToInt32(result);

                    return size;
                }
            }
            catch
            {

            }
            return -1;
        }

        /// <summary>
        /// Chooses between two prefixes by whether the series is exactly "AW"; if series parsing
        /// throws, the name is returned without a prefix.
        /// </summary>
        public static string Getprefix(string ModelName)
        {
            try
            {
                string prefix = "Torritix ";
                if (GetModelSeires(ModelName) == "AW")
                    prefix = "Cyberel ";
                return prefix + ModelName;
            }
            catch
            {
                return ModelName;
            }


        }

        /// <summary>
        /// Case-insensitive substring test: "up1234" gives true, while any name containing
        /// "UP3218K" gives false. The non-short-circuit &amp; still evaluates both tests. A null
        /// name throws, since nothing here catches it.
        /// </summary>
        public static bool IsUPSeries(string modelname)
        {
            modelname = modelname.ToUpper();
            if (modelname.Contains("UP") & !modelname.Contains("UP3218K"))
                return true;
            else
                return false;
        }

		/// <summary>
		/// True only when both names are UP series and both monitors report the same Brightness
		/// maximum. Null arguments, or a failure while reading either VCP value, return false.
		/// </summary>
		public static bool IsSameUPSeries(MonitorInfo info1, MonitorInfo info2)
		{
			try
			{
				if (info1 != null && info2 != null)
				{
					var lvcp1 = info1.vcpValues.GetVCPValue(VcpTypes.Brightness);
					var lvcp2 = info2.vcpValues.GetVCPValue(VcpTypes.Brightness);
					if (IsUPSeries(info1.name) & IsUPSeries(info2.name) & lvcp1.Max == lvcp2.Max)
						return true;
				}
			}
			catch (Exception ex)
			{ }
			return false;
		}
    }
}
