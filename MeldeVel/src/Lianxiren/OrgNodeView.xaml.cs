/*
 * Code-behind for the org node view that turns clicks and image loading into actions on the bound
 * node. The two click handlers read the NodeBase from the clicked TextBlock's DataContext and pass
 * it on through XMessageManager, and the image handler asks a bound UserNode to load its avatar.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DrariBex.Core.Node;
using DrariBex.Core.XMessage;

namespace MeldeVel.Lianxiren
{
    /// <summary>
    /// OrgNodeView.xaml 的交互逻辑
    /// </summary>
    public partial class OrgNodeView : UserControl
    {
        public OrgNodeView()
        {
            InitializeComponent();
        }

        private void txtChart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A DataContext that is not a NodeBase gives null, and the click is ignored.
            NodeBase user = (sender as TextBlock).DataContext as NodeBase;
            if (user != null)
            {
                XMessageManager.MessageMnger.SendMsg_JudgeIfMyself(user);
            }
        }

        private void txtGetInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            NodeBase user = (sender as TextBlock).DataContext as NodeBase;
            if (user != null)
            {
                XMessageManager.MessageMnger.SendMsg_OpenInfoView(user);
            }
        }


        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
            Image image = sender as Image;
            if (image != null)
            {
                // Only UserNode items get an avatar; other node types are skipped.
                UserNode userNode = image.DataContext as UserNode;
                if (userNode != null)
                {
                    //获取当前DataContext，然后设置该头像
                    userNode.GetHeader(false);
                }
            }
        }
    }
}
