/*
 * Keeps the order of menu launcher functions for each display. ClassMenuLauncherOrderSetting
 * caches one MenuLauncherOrderSetting per monitorID. Each one loads its list at construction from
 * DDMMonitorSettings by model and service tag, falls back to the model's default order, removes
 * one entry for displays without the display page and keeps at most five. SavePreference writes
 * the list back.
 */
using DorreTia.Utility;
using static DorreTia.Utility.Hotkey;
using System;
using System.Collections.Generic;

namespace DorreTia.UISetting
{
    public class ClassMenuLauncherOrderSetting
    {
        private static ClassMenuLauncherOrderSetting INSTANCE;

        public Dictionary<string, MenuLauncherOrderSetting> OrderSettings { get; set; }

        public ClassMenuLauncherOrderSetting()
        {
            if (OrderSettings == null)
            {
                OrderSettings = new Dictionary<string, MenuLauncherOrderSetting>();
            }
        }

        public static ClassMenuLauncherOrderSetting GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new ClassMenuLauncherOrderSetting();
            }
            return INSTANCE;
        }

        public MenuLauncherOrderSetting GetOrderSetting(string monitorID, string ModelName)
        {
            MenuLauncherOrderSetting r;
            if (!OrderSettings.TryGetValue(monitorID, out r))
            {
                r = new MenuLauncherOrderSetting(monitorID, ModelName);
                OrderSettings[monitorID] = r;
            }

            return r;
        }
    }

    public class MenuLauncherOrderSetting : ClassSetting
    {
        private String monitorID { get; set; }
        private String ModelName { get; set; }

        private String servicetag { get; set; }
        public List<int> MenuFuncOrder { get; set; }

        public MenuLauncherOrderSetting(String monitorID, String ModelName)
        {
            this.monitorID = monitorID;
            this.ModelName = ModelName;
            // The service tag is the text after the last '.'. Example: "a.b.TAG" gives "TAG". With
            // no '.', LastIndexOf returns -1 and the whole ID is used.
            this.servicetag = monitorID.Substring(monitorID.LastIndexOf(".") + 1);
            LoadPreference();
        }

        public bool SavePreference()
        {
            DDMMonitorSettings.setMenuLauncherItem(ModelName, servicetag, MenuFuncOrder);
            return true;
        }

        public bool LoadPreference()
        {
            List<int> defaultORder = new List<int>();
            MenuFuncOrder = defaultORder;
            // An empty monitorID leaves MenuFuncOrder as an empty list.
            if (monitorID != "")
            {
                defaultORder = MonitorCategoryTable.getDefaultFuncOrder(ModelName);
                MenuFuncOrder = DDMMonitorSettings.getMeunLauncherItem(ModelName, servicetag);

                // A missing or empty stored list is replaced by the model's default order.
                if (MenuFuncOrder == null || MenuFuncOrder.Count == 0)
                    MenuFuncOrder = defaultORder;

                Monitor.MonitorInfo info = MISCLibrary.GetMonitorInfo(monitorID, ModelName);
                // The value 2 is removed, first occurrence only, when the monitor is found and its
                // display page is not shown. An unknown monitor keeps the list as is.
                if (info != null && !Monitor.MonitorCapabilities.IsDDMShowDisplayPage(info))
                {
                    MenuFuncOrder.Remove(2);
                }

                // Only the first five entries are kept. Example: a list of 7 becomes items 0 to 4.
                if (MenuFuncOrder.Count > 5)
                {
                    MenuFuncOrder = MenuFuncOrder.GetRange(0, 5);
                }
            }
            return true;
        }

    }
}
