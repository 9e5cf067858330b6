/*
 * Two enums with explicit codes: ExceptionModel runs from 0 to 11 with ex_ prefixes, and
 * ExceptionType runs from 0 to 14.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum ExceptionModel
    {
        ex_Header = 0,
        ex_Version = 1,
        ex_Cmd = 2,
        ex_DataLen = 3,
        ex_DataType = 4,
        ex_CmdChild = 5,
        ex_CheckSum = 6,
        ex_Insert = 7,
        ex_InsertFront = 8,
        ex_InsertEnd = 9,
        ex_NoChange = 10,
        ex_Data255 = 11,
    }

    /// <summary>
    /// None is 14, the last code, so a default ExceptionType reads as Header, not None.
    /// </summary>
    public enum ExceptionType
    {
        Header = 0,
        Version = 1,
        Cmd = 2,
        DataLen = 3,
        DataId = 4,
        DataType = 5,
        FuncLen = 6,
        FuncCmd = 7,
        CheckSum = 8,
        AddRandom = 9,
        AppendRandom = 10,
        FrontAdd = 11,
        Double = 12,
        Random256 = 13,
        None = 14
    }
}
