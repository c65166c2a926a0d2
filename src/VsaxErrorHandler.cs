/*
 * Declares the validation-mode choice, the record kept for each error, and a handler whose list
 * gathers those records.
 */
using System;
using System.Collections.Generic;

namespace VSAX3
{
    public enum EVsaxValidateType
    {
        EV_VALIDATE_ALL,
        EV_NO_VALIDATE
    }

    public struct ErrorsStruct
    {
        public String XPath;
        public String ErrorCode;
        public String ErrorText;
    }

    // Collects the validation errors that SnpXmlValidatingReader records.
    public class VsaxErrorHandler
    {
        /// <summary>
        /// Records are added in the order they are found.
        /// </summary>
        public List<ErrorsStruct> Errors { get; } = new List<ErrorsStruct>();
    }
}
