/*
 * Picks one of two teach limit modes: Simple is 0 and Advanced is 1.
 */
namespace cytaRio.Shared.Inspectra
{
    public enum TeachLimitMode
    {
        Simple,
        Advanced
    }
}
