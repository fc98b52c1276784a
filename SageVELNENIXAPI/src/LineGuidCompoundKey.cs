/*
 * Identifies a line by a parent key of IdNum, BidItemNumber and PhaseNumber in that order, with
 * LineNumber as the child key. All four are required and serializable as a data contract.
 */
using System;
using System.Runtime.Serialization;
using Sage.VELNENIX.StringUtilities;

namespace Sage.VELNENIX.API
{
    [Serializable]
    [DataContract]
    public class LineGuidCompoundKey
    {
        [Required]
        [EntityKeyNumber]
        [DataMember]
        [Key(EntityKey.Parent, 0)]
        public string IdNum { get; set; }

        [Required]
        [DataMember]
        [Key(EntityKey.Parent, 1)]
        public string BidItemNumber { get; set; }

        [Required]
        [DataMember]
        [Key(EntityKey.Parent, 2)]
        public string PhaseNumber { get; set; }

        [Required]
        [DataMember]
        [Key(EntityKey.Child, 0)]
        public int LineNumber { get; set; }

    }
}
