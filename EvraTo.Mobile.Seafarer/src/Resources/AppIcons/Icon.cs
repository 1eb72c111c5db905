namespace EvraTo.Mobile.Seafarer.Resources.AppIcons
{
    public static class Icon
    {
        /// <summary>
        /// The prefix ends in a dot, so each file name follows it directly. Changing this value
        /// moves every icon below at once.
        /// </summary>
        private const string Path = @"resource://EvraTo.Mobile.Seafarer.Resources.AppIcons.";

        public const string Plane = Path + "Plane.svg";
        public const string Vessel = Path + "Vessel.svg";
        public const string Calendar = Path + "Calendar.svg";
        public const string Clock = Path + "Clock.svg";
        public const string Rank = Path + "Rank.svg";
        public const string Attachment = Path + "Attachment.svg";
        public const string Phone = Path + "Phone.svg";
        public const string Mail = Path + "Mail.svg";
        public const string Physical = Path + "Physical.svg";
        public const string Online = Path + "Online.svg";
        public const string PinLocation = Path + "PinLocation.svg";
        /// <summary>
        /// This file name is lower-case, unlike its neighbours, and must match the embedded
        /// resource exactly as spelled.
        /// </summary>
        public const string Close = Path + "close.svg";
        public const string CircleCross = Path + "Circle_Cross.svg";
        public const string Check = Path + "Check.svg";
        public const string Circle_Check = Path + "Circle_Check.svg";
        public const string Cross = Path + "Cross.svg";
        public const string Filter = Path + "Filter.svg";
        public const string UnreadCross = Path + "UnreadCross.svg";
        public const string ContactUs = Path + "ContactUs.svg";
        /// <summary>
        /// These three use snake_case file names, so the constant name and the file name differ.
        /// </summary>
        public const string ContractIcon = Path + "contract_icon.svg";
        public const string CopyIcon = Path + "copy_icon.svg";
        public const string PolicyShieldIcon = Path + "policy_shield_icon.svg";
        public const string DocUploadCalendar = Path + "DocUploadCalendar.svg";
        public const string UploadImage = Path + "UploadImage.svg";
        public const string SquareExclamation = Path + "SquareExclamation.svg";


        public const string Home = Path + "Home.svg";
        public const string Profile = Path + "Profile.svg";
        public const string Planned = Path + "Planned.svg";
        public const string Schedule = Path + "Schedule.svg";
        public const string Vgroup = Path + "Vgroup.svg";
        public const string Upload = Path + "Upload.svg";
        public const string EditNewIcon = Path + "EditNewIcon.svg";


        public const string At = Path + "At.svg";
        public const string Chatbox = Path + "Chatbox.svg";
        public const string Envelop = Path + "Envelop.svg";
        
    }
}
