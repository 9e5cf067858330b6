/*
 * Chinese is 0 and so the default language, and English is 1.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum LanguageType
    {
        Chinese = 0,
        English = 1
    }
}
