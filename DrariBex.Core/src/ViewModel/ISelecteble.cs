/*
 * A single-method contract for items that react when selected.
 */
namespace DrariBex.Core.ViewModel
{
    //元素是可选择的。当选择了相应颜色就会变化
    public interface ISelecteble
    {
        void Selected();
    }
    
}
