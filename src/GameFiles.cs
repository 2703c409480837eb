using System;

namespace TESIniTweaker
{
    /// <summary>
    /// Общая часть архивов, мастер-файлов и плагинов: строка списка в ini-файле и в таблице.
    /// </summary>
    class GameFiles
    {
        public string Name { get; set; }                                                    // имя файла
        public int Number { get; set; }                                                     // номер в списке
        public bool Enabled { get; set; }                                                   // включен (без #)
        public string Comment { get; set; }                                                 // ;комментарий;
    }
}
