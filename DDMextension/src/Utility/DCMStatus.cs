/*
 * Lists three statuses, with Run and Uninstall implicitly taking the values 1 and 2.
 */
using DdmCommon;              using System;
using System.Windows;
using DorreTia.Utility;

namespace DDMextension.Utility
{
    public enum DCMStatus
    {
        Stop = 0,
        Run,
        Uninstall,
    }
}
