/*
 * Defines four row classes of the same shape (uuid, header, row version, name and bundled flag)
 * for the alert, email, SMS and service macros; AAM_DataContext maps each class to its own table.
 * None of them carries a record_lock, unlike MacroUserTable. Each class has a calculateCheckSum
 * that hands the whole row to RecordHelper.CalculateCheckSum and returns that helper's string
 * unchanged.
 */
using System;
using PelvatraCommon;

namespace AAM_DATA.Models
{
    /// <summary>
    /// A row of VALNEVO_AAM_MACRO_ALERT.
    /// </summary>
    public class MacroAlertTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public bool bundled { get; set; }

        /// <summary>
        /// The checksum is computed entirely by RecordHelper from this instance, so what it covers
        /// is decided there and not in this class.
        /// </summary>
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// A row of VALNEVO_AAM_MACRO_EMAIL.
    /// </summary>
    public class MacroEmailTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public bool bundled { get; set; }

        /// <summary>
        /// Same delegation as MacroAlertTable: this email row goes to
        /// RecordHelper.CalculateCheckSum as it is.
        /// </summary>
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// A row of VALNEVO_AAM_MACRO_SMS.
    /// </summary>
    public class MacroSMSTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public bool bundled { get; set; }

        /// <summary>
        /// Same delegation for the SMS row; the result depends only on RecordHelper and the current
        /// property values.
        /// </summary>
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }

    /// <summary>
    /// A row of VALNEVO_AAM_MACRO_SERVICE.
    /// </summary>
    public class MacroServiceTable
    {
        public Guid uuid { get; set; }
        public record_header record_header { get; set; } = new record_header();
        public byte[] RowVersion { get; set; }
        public string name { get; set; }
        public bool bundled { get; set; }

        /// <summary>
        /// Same delegation for the service row, passing this instance to
        /// RecordHelper.CalculateCheckSum.
        /// </summary>
        public string calculateCheckSum()
        {
            return RecordHelper.CalculateCheckSum(this);
        }
    }
}
