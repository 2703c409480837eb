/*
 * Holds a shared static list of archive entries and builds entries whose number defaults to their
 * position in that list. ArchivesList must be assigned before Add or the default, name or number
 * constructors run, since they read its Count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TESIniTweaker
{
    class Archives : GameFiles
    {
        #region _Общие_свойства_
        public static List<Archives> ArchivesList;
        #endregion
        #region _Конструкторы_
        public Archives()                                                                   // по умолчанию
        {
            Name = "Новый_архив.bsa";
            // The default number is the current list size, so with 3 entries a new one gets 3; a
            // null list throws here.
            Number = ArchivesList.Count;
        }
        public Archives(string Name) : this()                                               // ввод имени
        {
            this.Name = Name;
        }
        public Archives(int Number) : this()                                                // ввод номера
        {
            this.Number = Number;
        }
        /// <summary>
        /// This constructor does not chain to this(), so it never reads the list and sets no
        /// default name.
        /// </summary>
        public Archives(string Name, int Number, bool Enabled, string Comment)              // для загрузки
        {
            this.Name = Name;
            this.Number = Number;
            this.Enabled = Enabled;
            this.Comment = Comment;
        }
        public static StringBuilder ArchivesWriteString = new StringBuilder();              // строка для записи в файл
        #endregion
        #region _Статические_функции_
        public static void Add(string Name, bool Enabled, string Comment)                   // добавляет архив
        {
            // The number is taken before the append, so entries added only this way are numbered
            // 0, 1, 2 in order.
            ArchivesList.Add(new Archives(Name, ArchivesList.Count, Enabled, Comment));
        }
        #endregion
    }
}
