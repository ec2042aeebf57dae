/*
 * Holds one to-do item as a data contract so a DataContractSerializer can write and read it. Each
 * property simply reads and writes its own private field, with no checks or conversion. The Order
 * values fix the element sequence from ID through Tags. The two enums at the end supply the
 * priority and status values.
 */
using System;
using System.Runtime.Serialization;

namespace Entities
{
    /// <summary>
    /// Todo item data contract
    /// </summary>
    [DataContract(Namespace = "http://claimsbasedwpf.codeplex.com/samples/2009/06/schemas")]
    public class TodoItem
    {
        string id;

        /// <summary>
        /// ID is the only optional member, so input without it deserializes with id null. A missing
        /// element for any other member makes deserialization fail.
        /// </summary>
        [DataMember(Order = 1, IsRequired = false)]
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        string title;
        [DataMember(Order = 2, IsRequired = true)]
        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        string description;
        [DataMember(Order = 3, IsRequired = true)]
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        PriorityFlag priority;
        [DataMember(Order = 4, IsRequired = true)]
        public PriorityFlag Priority
        {
            get { return this.priority; }
            set { this.priority = value; }
        }

        StatusFlag status;

        [DataMember(Order = 5, IsRequired = true)]
        public StatusFlag Status
        {
            get { return this.status; }
            set { this.status = value; }
        }

        /// <summary>
        /// IsRequired governs whether the element is present, not its value, so a date may still
        /// arrive as nil and be null.
        /// </summary>
        DateTime? creationDate;
        [DataMember(Order = 6, IsRequired = true)]
        public DateTime? CreationDate
        {
            get { return this.creationDate; }
            set { this.creationDate = value; }
        }

        DateTime? dueDate;
        [DataMember(Order = 7, IsRequired = true)]
        public DateTime? DueDate
        {
            get { return this.dueDate; }
            set { this.dueDate = value; }
        }

        DateTime? completionDate;
        [DataMember(Order = 8, IsRequired = true)]
        public DateTime? CompletionDate
        {
            get { return this.completionDate; }
            set { this.completionDate = value; }
        }

        /// <summary>
        /// No range is enforced; negative values or values above 100 are stored as given.
        /// </summary>
        double completePercentage;

        [DataMember(Order = 9, IsRequired = true)]
        public double PercentComplete
        {
            get { return this.completePercentage; }
            set { this.completePercentage = value; }
        }

        string tag;
        [DataMember(Order = 10, IsRequired = true)]
        public string Tags
        {
            get { return this.tag; }
            set { this.tag = value; }
        }
    }

    /// <summary>
    /// An item whose priority is never set holds Low, because Low has the default value 0.
    /// </summary>
    public enum PriorityFlag
    {
        Low,
        Normal,
        High
    }

    /// <summary>
    /// In the same way, a new item's status defaults to NotStarted, value 0.
    /// </summary>
    public enum StatusFlag
    {
        NotStarted,
        InProgress,
        Completed,
        WaitingOnSomeoneElse,
        Deferred
    }
}
