/*
 * Defines two marker attributes for classes, each carrying a comment string and a constant notice
 * text; the first one also stores an expiry time.
 */
using System;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Generator;

namespace Norrinex.ORMapper.Base {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class TrialAttribute : Attribute {
        public const String CommentText = "Made with trial version of Norrinex.net. For testing purposes only.";
        private DateTime expires;
        private String comment;

        /// <summary>
        /// The long is taken as a tick count for the DateTime constructor, so the expiry is passed
        /// in ticks rather than as a formatted date.
        /// </summary>
        public TrialAttribute(long expires, String comment) {
            this.expires = new DateTime(expires);
            this.comment = comment;
        }

        public DateTime Expires {
            get { return expires; }
        }

        public String Comment {
            get { return comment; }
        }
    }

    /// <summary>
    /// Like the attribute above but with no expiry, only the comment and its own notice text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class CommunityAttribute : Attribute {
        public const String CommentText = "Made with community version of Norrinex.net. For non-commercial purposes only.";
        private String comment;

        public CommunityAttribute(String comment) {
            this.comment = comment;
        }

        public String Comment {
            get { return comment; }
        }
    }
}
