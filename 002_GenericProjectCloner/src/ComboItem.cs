/*
 * Holds the naming parts of one template item (IDE, application, configuration and file names) and
 * turns them into identifier strings. ToString picks an application-only, configuration-only or
 * full IDE_AppConf form by Type, then turns spaces, plus signs and backslashes into underscores
 * and passes the result to FilterDuplicates, which drops repeated underscore-separated pieces.
 * GetConfName builds on GetAppName, so the configuration name loses any piece it shares with the
 * application name.
 */
namespace GenericProjectCloner
{
    public class ComboItem
    {
        public string IDE = "";
        public string App  = "";
        public string Conf = "";
        public string SpecialName = "";
        public string FilePath = "";
        public string Type = "";
        public string OriginalFileName = "";
        public string FileName = "";

        /// <summary>
        /// Removes every occurrence of FileName from OriginalFileName and appends what is left to
        /// name, e.g. name "demo", OriginalFileName "proj_boardA", FileName "proj" gives
        /// "demo_boardA"; if either file name is null or empty, name comes back unchanged.
        /// </summary>
        public string AppNameWithBoardType(string name)
        {
            if (OriginalFileName != null && FileName != null)
                if (OriginalFileName != "" && FileName != "")
                {
                    return name + OriginalFileName.Replace(FileName, "");
                }

            return name;
        }

        /// <summary>
        /// Create empty ComboItem
        /// </summary>
        public ComboItem() : this("", "", "", "", "")
        {
        }

        /// <summary>
        /// Create ComboItem
        /// </summary>
        /// <param name="app">App name</param>
        /// <param name="conf">Conf name</param>
        /// <param name="ide">IDE signature</param>
        /// <param name="filePath">Template file path</param>
        /// <param name="type">[conf/app/full]</param>
        public ComboItem(string app, string conf, string ide, string filePath, string type)
        {
            App = app;
            Conf = conf;
            IDE = ide;
            FilePath = filePath;
            Type = type;
        }   

        /// <summary>
        /// To string
        /// </summary>
        /// <returns>String format [IDE_AppConf]</returns>
        public override string ToString()
        {
            string result = "";

            // The "app" and "conf" checks ignore case; any other Type gives the full IDE_AppConf
            // form.
            if (Type.ToLower() == "app".ToLower())
            {
                result = GetAppName();
            }
            else
            if (Type.ToLower() == "conf".ToLower())
            {
                result = GetConfName();
            }
            else
            {
                result = IDE + "_" + App + Conf;
            }

            result = result.Replace(" ", "_").Replace("+", "_").Replace("\\", "_");
            // Pieces are compared ignoring case and the first spelling is kept, so
            // "iar_Ble_ble_uart" becomes "iar_Ble_uart" when Utils.Split cuts the text at each
            // underscore.
            result = FilterDuplicates(result, "_");

            return result;
        }
        /// <summary>
        /// Get App Name
        /// </summary>
        public string GetAppName()
        {
            string result = App.Replace("+", "_").Replace("\\", "_").ToLower();

            return result;
        }
        /// <summary>
        /// Get Conf Name
        /// </summary>
        public string GetConfName()
        {
            string result = Conf.Replace("+", "_").Replace("\\", "_").ToLower();

            string name = GetAppName();
            // Each underscore-separated piece of the app name is removed from the conf name
            // wherever it occurs, even inside a longer word, and any doubled underscores left
            // behind are collapsed. Example: App "ble_app", Conf "ble_app_uart", IDE "iar":
            // removing "ble" gives "_app_uart", removing "app" gives "__uart" and then "_uart",
            // the trim below gives "uart", and the result is "iar_uart".
            foreach (string a in name.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                result = result.Replace(a, "").Replace("__", "_");
            }

            if (result.StartsWith("_")) result = result.Substring(1);
            if (result.EndsWith("_")) result = result.Substring(0, result.Length - 1);

            // IDE keeps its original case, unlike the lowered conf part.
            result = IDE + "_" + result;
            result = result.Replace("__", "_");

            return result;
        }

        /// <summary>
        /// Keeps the first of each group of pieces that compare equal ignoring case, in their
        /// original order, and always joins them with an underscore whatever split is.
        /// </summary>
        public string FilterDuplicates(string text, string split)
        {
            string[] textArray = Utils.Split(text, split);
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            foreach (string item in textArray)
            {
                bool contains = false;
                foreach (string inItem in list)
                {
                    if (inItem.ToLower() == item.ToLower())
                    {
                        contains = true;
                        break;
                    }
                }
                if (contains == false)
                {
                    list.Add(item);
                }
            }
            string result = string.Join("_", list.ToArray());
            return result;
        }
    }
}
