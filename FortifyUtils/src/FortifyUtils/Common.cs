/*
 * Lists the path prefixes that Validator.SecurityPathFilter lets through (StringDecoder entries 00
 * to 07) and the one whole path it turns into an empty string (entry 08).
 */
using EncodedStrings;
using System;

namespace FortifyUtils
{
    public class Common
    {
        public static readonly String[] WHITE_LIST_PATH = {StringDecoder.StringEntry00(), StringDecoder.StringEntry01(), StringDecoder.StringEntry02(), StringDecoder.StringEntry03(), StringDecoder.StringEntry04(), StringDecoder.StringEntry05(), StringDecoder.StringEntry06(), StringDecoder.StringEntry07() };
        public static readonly String[] BLACK_LIST_PATH = { StringDecoder.StringEntry08() };

        #region Constructors

        public Common() { }

        #endregion
    }
}
