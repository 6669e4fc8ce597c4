/*
 * Chooses a detail view model for the selected organization item by its Type string and publishes
 * it through CurrentModel with a change notification. Users, teachers, students, parents and
 * groups are built synchronously. Forums load on a separate thread. A version counter bumped on
 * every InitData call lets that thread discard its result if a newer call came first. Null or
 * unrecognized items clear CurrentModel.
 */
using System.Threading;
using GalaSoft.MvvmLight;
using DrariBex.Contacts.Info;
using DrariBex.Core.GardaVia;
namespace MeldeVel.Lianxiren
{
    public class LianxirenViewModel : ViewModelBase
    {
        private object currentModel;

        /// <summary>
        /// Each InitData call gets its own number from this counter, and a forum load publishes its
        /// result only if its number is still the latest.
        /// </summary>
        private int loadVersion;

        public object CurrentModel
        {
            get { return currentModel; }
            set
            {
                currentModel = value;
                RaisePropertyChanged("CurrentModel");
            }
        }

        public LianxirenViewModel()
        {
            
        }

        public void InitData(GardaViaOrgItemViewModel model) 
        {
            // This increments before any branching, so a null, user or group selection also
            // cancels a pending forum result; e.g. forum call gets 5, a user click makes it 6, and
            // the forum thread then drops its model.
            var version = Interlocked.Increment(ref loadVersion);
            if (model != null)
            {
                if (model.Type == "user" || model.Type == "teacher" || model.Type == "student" ||
                    model.Type == "parent")
                {
                    CurrentModel=new UserInfoViewModel();
                    var current = CurrentModel as UserInfoViewModel;
                    current.InitUserInfo(model);
                }
                else if (model.Type == "group")
                {
                    CurrentModel=new OrgNodeViewModel();
                    var current = CurrentModel as OrgNodeViewModel;
                    current.InitOrgData(model);
                }
                else if (model.Type == "forum")
                {
                    // CurrentModel keeps its previous value until this thread finishes, and the
                    // assignment and its notification run on this thread.
                    var thd = new Thread(() =>
                    {
                        var current = new GroupInfoViewModel();
                        current.InitGroupInfoSync(model);
                        if (version == Thread.VolatileRead(ref loadVersion))
                            CurrentModel = current;
                    });
                    thd.Start();
                }
                else
                    CurrentModel = null;
            }
            else
                CurrentModel = null;
        }
    }
}
