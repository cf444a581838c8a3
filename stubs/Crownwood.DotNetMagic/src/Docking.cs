// Stand-in for Crownwood DotNetMagic's docking types (Crownwood.DotNetMagic.Docking).
namespace Crownwood.DotNetMagic.Docking
{
    public enum State { Floating, DockTop, DockBottom, DockLeft, DockRight }
}
