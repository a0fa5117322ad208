// The garden's merge part; the main screen names this namespace but uses none of its types.
namespace Assets.Scripts.Merge
{
}//EndOfnamespace
