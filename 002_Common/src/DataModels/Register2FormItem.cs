/*
 * Models the second registration step: a form of property choices, the result sent back with
 * properties as one string, and the server's reply.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Common.DataModels
{
    public class Register2FormItem
    {
        /// <summary>
        /// Outer keys map to inner maps from string labels to integer values.
        /// </summary>
        public Dictionary<string, Dictionary<string, int>> Properties { get; set; }
        public bool IsAdult { get; set; }
    }

    public class Register2FormResult
    {
        /// <summary>
        /// Here the properties are one string, not the nested map used by the form.
        /// </summary>
        public string Properties { get; set; }

        public bool IsAdult { get; set; }

        public bool Successful { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Internal reply with a string Success beside the bool Successful, plus email, ident, code and
    /// description.
    /// </summary>
    internal class Register2Result
    {
        public string Success { get; set; }
        public string Email { get; set; }
        public string Ident { get; set; }
        public int Code { get; set; }
        public string Description { get; set; }
        public bool Successful { get; set; }
    }
}
