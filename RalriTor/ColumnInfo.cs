namespace RalriTor
{
    /// <summary>
    /// One column of an existing SQL table, as the database reports it.
    /// </summary>
    public class ColumnInfo
    {
        public string Name { get; set; }
    }
}
