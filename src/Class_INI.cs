using System;
using System.IO;

namespace Start_GamingAPP
{
    public class Class_INI
    {
        //記錄檔路徑
        private string FilePath = "";

        /// <summary>
        /// 記錄檔功能
        /// </summary>
        /// <param name="FilePath">記錄檔完整路徑</param>
        public Class_INI(string FilePath)
        {
            this.FilePath = FilePath;
        }

        /// <summary>
        /// 寫入 - Value is added as one new line at the end of the file, after every earlier line.
        /// A failed write is ignored, so the start goes on.
        /// </summary>
        /// <param name="Section">區段名稱</param>
        /// <param name="Key">Key名稱</param>
        /// <param name="Value">寫入值</param>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            try
            {
                //確認路徑是否存在
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.AppendAllText(FilePath, Value + Environment.NewLine);
            }
            catch
            {
            }
        }
    }
}
