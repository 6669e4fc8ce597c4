// Stand-in for MVVM Light Toolkit (GalaSoft.MvvmLight.Command), which no registry serves.
// Does the real work: Execute runs the action, CanExecute asks the can-execute function.
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace GalaSoft.MvvmLight.Command
{
    /// <summary>
    /// 无参数命令
    /// </summary>
    public class RelayCommand : ICommand
    {
        /// <summary>
        /// The delegates are held by strong references, so the command keeps their targets alive.
        /// MVVM Light holds them through weak references (WeakAction, WeakFunc), so there a command
        /// whose target has been collected no longer runs.
        /// </summary>
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// 有可执行判断时，随 WPF 的 CommandManager 重新查询
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (_canExecute != null)
                {
                    RequeryHook.Add(value);
                }
            }
            remove
            {
                if (_canExecute != null)
                {
                    RequeryHook.Remove(value);
                }
            }
        }

        public void RaiseCanExecuteChanged()
        {
            RequeryHook.Invalidate();
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute();
            }
        }
    }

    /// <summary>
    /// 带参数命令
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        /// <summary>
        /// These are strong references here as well, unlike the weak references that MVVM Light's
        /// RelayCommand&lt;T&gt; keeps.
        /// </summary>
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (_canExecute != null)
                {
                    RequeryHook.Add(value);
                }
            }
            remove
            {
                if (_canExecute != null)
                {
                    RequeryHook.Remove(value);
                }
            }
        }

        public void RaiseCanExecuteChanged()
        {
            RequeryHook.Invalidate();
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(Cast(parameter));
            }
        }

        private static T Cast(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }

    /// <summary>
    /// CommandManager (WPF) is only touched inside these non-inlined methods, so that code
    /// which only creates and runs commands (tests under Mono) never loads PresentationCore.
    /// </summary>
    internal static class RequeryHook
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Add(EventHandler handler)
        {
            CommandManager.RequerySuggested += handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Remove(EventHandler handler)
        {
            CommandManager.RequerySuggested -= handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Invalidate()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
