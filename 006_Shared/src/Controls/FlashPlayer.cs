/*
 * Wraps the Shockwave Flash ActiveX control in a class that adds nothing.
 */
namespace Shared.Controls
{
    public class FlashPlayer : AxShockwaveFlashObjects.AxShockwaveFlash
    {
    }
}
