/*
 * Declares the report's public enumerations: the error codes it reports, the page value kind, the
 * variable insert mode, the book version, the progress kind, and the PDF encryption and permission
 * settings that XlsView reads.
 */
namespace VBReport
{
    using System;

    /// <summary>
    /// errNoError, then the codes in the order ErrorMessage lists them, from 1.
    /// </summary>
    public enum xlErrorNo
    {
        errNoError = 0,
        /// <summary>
        /// Each later member takes the value before it plus one. XlsCell turns the engine's error
        /// number into this enum by a plain numeric cast, so inserting, removing or reordering a
        /// member shifts every code after it; errParam, for one, must stay 18.
        /// </summary>
        errDontOpen = 1,
        errFileHandle,
        errNotOpen,
        errSheetNo,
        errWrite,
        errAction,
        errDataCat,
        errErrorValue,
        errComboFile,
        errClear,
        errCopy,
        errPaste,
        errInsert,
        errDelete,
        errLength,
        errLocate,
        errAttr,
        errParam,
        errNoData,
        errEndOfData,
        errVarPoint,
        errBreakCount,
        errMemory1,
        errMemory2,
        errOther,
        errFunction,
        errDupOpen,
        errNotExcel,
        errExcelOpen,
        errBeginEnd,
        errNotSheet,
        errAppError,
        errStartOut,
        errNotPrinter,
        errSaveStop,
        errCanvasObject,
        errSaveAbort,
        errNotVariable,
        errPrintStop,
        errPrintAbort,
        errFileType,
        errNowPrint,
        errPrintStart,
        errPrintEnd,
        errStartNext,
        errInStartNext,
        errVersion,
        errSaveStream,
        errSaveDelete,
        errStart,
        errCreate,
        errTempCreate,
        errTempOpen,
        errStream,
        errProtect,
        errMutex,
        errMaxFileName,
        errInvalidFileName,
        errEmbedFile
    }

    public enum xlPoint
    {
        pxlNowValue = 1
    }

    public enum xlVarInsertMode
    {
        vmAll
    }

    public enum xlVersion
    {
        ver2003 = 1,
        ver2007 = 2
    }

    public enum xlProgressType
    {
        ptSavePDF
    }

    public enum xlPDFEncryptionType
    {
        /// <summary>
        /// XlsView indexes a three-entry array by this value, so the order 0, 1, 2 must stay as it
        /// is.
        /// </summary>
        pe40BitRC4,
        pe128BitRC4,
        pe128BitAES
    }

    [Flags]
    public enum xlPDFPermit
    {
        ppNone = 0,
        ppPrint = 1,
        ppModify = 2,
        ppCopy = 4,
        ppAnnotate = 8
    }

    public enum xlScaleMode
    {
    }

    public enum xlImageType
    {
    }
}
