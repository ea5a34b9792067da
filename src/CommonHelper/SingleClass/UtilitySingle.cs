/*
 * Helper routines for a launcher: lenient string-to-int parsing, dotted version comparison,
 * disposal of a control's children, and discovery of versioned subfolders and a startup
 * executable. GetRevisionList yields folder names such as "v1.2.3", and CompareVersion orders them
 * by numeric segments through ToInt. GetStartExe searches one folder for the executable whose
 * assembly name matches. All methods are static and share no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CommonHelper.SingleClass
{
    public class UtilitySingle
    {
        /// <summary>
        /// 转化为int
        /// </summary>
        /// <param name="str"></param>
        /// <param name="_default"></param>
        /// <returns></returns>
        public static int ToInt(string str, int _default = 0)
        {
            int result;
            // Null, empty or whitespace text, and text that TryParse rejects (such as "12a" or a
            // value beyond int range), all give _default.
            if (string.IsNullOrWhiteSpace(str))
            {
                result = _default;
            }
            else
            {
                if (!int.TryParse(str, out result))
                {
                    result = _default;
                }
            }
            return result;
        }

        /// <summary>
        /// 比较版本，确认ver1是否大于ver2
        /// </summary>
        /// <param name="ver1"></param>
        /// <param name="ver2"></param>
        /// <returns></returns>
        public static bool CompareVersion(string ver1, string ver2)
        {
            // Stays false on any exception, so a null ver1 or ver2 counts as not greater.
            bool result = false;
            try
            {
                // The leading "v" is dropped and segments are compared numerically, so "v2.10" vs
                // "v2.9" gives true.
                string[] array = ver1.TrimStart('v').Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                // Non-numeric segments become 0 through ToInt, so "v1.x" equals "v1.0". "v1.2"
                // against "v1.2.0" runs out of ver1 first and gives false.
                string[] array2 = ver2.TrimStart('v').Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                // Segments are walked in the longer length. Where ver2 has run out and all before
                // were equal, ver1 is greater; equal strings give false.
                for (int i = 0; i < Math.Max(array.Length, array2.Length); i++)
                {
                    //前面的版本号段数不足时跳过
                    if (array.Length <= i)
                    {
                        continue;
                    }
                    //如果后面的版本号大于前面的，则认为前面的不大于后面的
                    if (array2.Length > i && ToInt(array2[i]) > ToInt(array[i]))
                    {
                        break;
                    }
                    //相等时比较下一段
                    if (array2.Length > i && ToInt(array2[i]) >= ToInt(array[i]))
                    {
                        continue;
                    }
                    //如果前面的比后面的大，则认为前面的大
                    result = true;
                    break;
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// 释放控件中的所有子控件
        /// </summary>
        /// <param name="ctrl">需要释放的窗体</param>
        public static void DisposeControls(Control ctrl)
        {
            // Children are copied out first because disposing a control removes it from its
            // parent's Controls, which would change the collection during enumeration. ctrl itself
            // is not disposed, and a null or already disposed ctrl leads to no action.
            List<Control> list = new List<Control>();
            if (ctrl != null && !ctrl.IsDisposed)
            {
                IEnumerator enumerator = ctrl.Controls.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Control control = (Control)enumerator.Current;
                        list.Add(control);
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                ctrl.Controls.Clear();
                using (List<Control>.Enumerator enumerator2 = list.GetEnumerator())
                {
                    while (enumerator2.MoveNext())
                    {
                        Control item = enumerator2.Current;
                        // Each child's Dispose also disposes its own children, so one pass over
                        // the direct children covers the whole tree.
                        item.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the names of direct subfolders of path made of "v" and at least two
        /// dot-separated digit groups: "v1.2" matches, while "v1", "1.2" and "v1.2-beta" do not.
        /// The order is whatever Directory.GetDirectories gives, and a missing path throws.
        /// </summary>
        public static List<string> GetRevisionList(string path)
        {
            string[] directories = Directory.GetDirectories(path);
            string str = null;
            List<string> list = new List<string>();
            for (int i = 0; i < directories.Length; i++)
            {
                string directory = directories[i];
                str = directory.Substring(directory.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                if (Regex.IsMatch(str, @"^v((\d)+\.)+(\d)+$"))
                {
                    list.Add(str);
                }
            }
            return list;
        }

        /// <summary>
        /// The first exe whose assembly name is "Welbeno" (case-insensitive) is written to the ref
        /// argument. When nothing matches, the argument is left unchanged and false is returned.
        /// </summary>
        public static bool GetStartExe(ref string filePathWelbenoChajian, string str)
        {
            // Only the top level of str is searched, and a missing folder throws out of this
            // method.
            string[] files = Directory.GetFiles(str, "*.exe");
            foreach (string a in files)
            {
                if (!File.Exists(a))
                {
                    continue;
                }
                try
                {
                    // Assembly.LoadFile throws for native executables and unreadable files; the
                    // empty catch skips them, and each file that does load stays loaded in this
                    // process.
                    if (string.Equals(Assembly.LoadFile(a).GetName().Name, "Welbeno", StringComparison.CurrentCultureIgnoreCase))
                    {
                        filePathWelbenoChajian = a;
                        return true;
                    }
                }
                catch
                {
                }
            }
            return false;
        }
    }
}
