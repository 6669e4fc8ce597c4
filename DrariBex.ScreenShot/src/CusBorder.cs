/*
 * A Border subclass whose constructor only calls the base constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrariBex.ScreenShot
{
    public class CusBorder : Border
    { 

        public CusBorder() : base()
        {
           
        }
 
    }
}
