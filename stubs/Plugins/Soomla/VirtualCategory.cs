// Stand-in for Soomla Store's VirtualCategory: a group of goods (the game defines none).
namespace Soomla.Store
{
    public class VirtualCategory
    {
    }
}
