using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TESIniTweaker
{
    /// <summary>
    /// Мастер-файл (.esm) или плагин (.esp) с данными из заголовка TES3.
    /// </summary>
    class PluginFile : GameFiles
    {
        #region _Общие_свойства_
        public static List<PluginFile> Master_Files;
        public static List<PluginFile> Plugins;
        #endregion
        #region _Свойства_
        public DateTime Changed { get; set; }                                               // дата изменения файла
        public string Masters { get; set; }                                                 // мастеры через ", "
        public string Author { get; set; }
        public string Description { get; set; }
        #endregion
        #region _Статические_функции_
        /// <summary>
        /// Reads the TES3 header record: HEDR gives the author and the description, each MAST a
        /// master's name. The file is then added to Master_Files (.esm) or Plugins, numbered after
        /// the masters and plugins already there.
        /// </summary>
        public static void ScanPlugin(bool Enabled, FileInfo fi, Encoding coding, string Name, string Comment, out string Author, out string Description, out string Masters)
        {
            Author = "";
            Description = "";
            List<string> masters = new List<string>();
            using (BinaryReader reader = new BinaryReader(fi.OpenRead()))
            {
                reader.ReadBytes(4);                                                        // "TES3"
                long end = reader.ReadInt32() + 16;                                         // размер данных + заголовок записи
                reader.ReadBytes(8);                                                        // не используется, флаги
                while (reader.BaseStream.Position < end)
                {
                    string name = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    byte[] data = reader.ReadBytes(reader.ReadInt32());
                    if (name == "HEDR")
                    {
                        // версия (4), тип файла (4), автор (32), описание (256), число записей (4)
                        Author = ZeroTerminated(data, 8, 32, coding);
                        Description = ZeroTerminated(data, 40, 256, coding);
                    }
                    else if (name == "MAST")
                    {
                        masters.Add(ZeroTerminated(data, 0, data.Length, coding));
                    }
                }
            }
            Masters = string.Join(", ", masters);

            bool master = fi.Extension.Equals(".esm", StringComparison.OrdinalIgnoreCase);
            PluginFile file = new PluginFile
            {
                Name = Name,
                Number = master ? Master_Files.Count : Master_Files.Count + Plugins.Count,
                Enabled = Enabled,
                Comment = Comment,
                Changed = fi.LastWriteTime,
                Masters = Masters,
                Author = Author,
                Description = Description
            };
            (master ? Master_Files : Plugins).Add(file);
        }

        private static string ZeroTerminated(byte[] data, int start, int length, Encoding coding)
        {
            int zero = Array.IndexOf(data, (byte)0, start, length);
            return coding.GetString(data, start, (zero < 0 ? start + length : zero) - start);
        }
        #endregion
    }
}
