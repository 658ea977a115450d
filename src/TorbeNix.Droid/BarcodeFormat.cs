/*
 * Error-correction levels and barcode formats; QR_CODE is the only format.
 */
namespace TorbeNix.Droid
{
    public enum ErrorCorrection
    {
        L,
        M,
        H,
        Q
    }
    public enum BarcodeFormat {
        QR_CODE
    }
}
