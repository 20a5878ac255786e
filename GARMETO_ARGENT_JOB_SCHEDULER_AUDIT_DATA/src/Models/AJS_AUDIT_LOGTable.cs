using System;

namespace GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Models
{
    /// <summary>
    /// One row of AJS_AUDIT_LOG: an audited verb with the machine, the user and up to six fields.
    /// </summary>
    public class AJS_AUDIT_LOGTable
    {
        public Guid uuid { get; set; }
        public byte[] RowVersion { get; set; }
        public string AUDIT_VERB_VC256 { get; set; }
        public DateTime UTC_TIMESTAMP { get; set; }
        public string CREATE_MACHINE_VC256 { get; set; }
        public string CHANGING_USER_VC256 { get; set; }
        public string FIELD_1_VC256 { get; set; }
        public string FIELD_2_VC256 { get; set; }
        public string FIELD_3_VC256 { get; set; }
        public string FIELD_4_VC256 { get; set; }
        public string FIELD_5_VC256 { get; set; }
        public string FIELD_6_VC256 { get; set; }
    }
}
