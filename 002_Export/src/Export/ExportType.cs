/*
 * Names the export formats a caller can choose between.
 */
namespace Export
{
    public enum ExportType
    {
        QTI,
        HTML,
        SCORM,
        QMPERCEPTION,
        QTI2
    }
}
