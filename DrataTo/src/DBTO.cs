/*
 * Tables stored through sqlite-net, each keyed by an auto-incremented Id: one holds a version
 * number and one a language choice.
 */
using System;
using Xamarin.Forms;
using SQLite;

namespace DrataTo
{
    public class DbVersion
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int Version { get; set; }
    }

    public class Settings
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Language { get; set; }
    }
}
