/*
 * Pairs a list of items with a per-item action, so a database operation can be held as one object
 * and run later through HandleData against an OperateHelper.
 */
using System;
using System.Collections.Generic;
using SQLiteHelper;

namespace DrariBex.Core
{
    internal abstract class DatabaseHandleBase
    {
        /// <summary>
        /// Neither constructor sets Oh, so Handle receives whatever value this field holds when
        /// HandleData runs.
        /// </summary>
        public OperateHelper Oh;

        public Action<string> CallBackHandle;

        protected DatabaseHandleBase()
        {
        }

        public abstract void HandleData();
    }
    internal class DatabaseHandleModel<T> : DatabaseHandleBase
    {
        public List<T> DataList = new List<T>();

        private Action<T, OperateHelper> Handle;

        public DatabaseHandleModel(List<T> datalist,Action<T, OperateHelper> handle)
        {
            // The caller's list is stored by reference, so items added to it before HandleData
            // runs are processed; CallBackHandle stays null here.
            DataList = datalist;
            Handle = handle;
        }

        public DatabaseHandleModel(T data, Action<T, OperateHelper> handle,Action<string> callBackHandle)
        {
            Handle = handle;
            DataList.Add(data);
            CallBackHandle = callBackHandle;
        }

        public override void HandleData()
        {

                foreach (T data in DataList)
                {
                    // Null items are skipped; for a value-type T this check always passes.
                    if (data != null)
                    {
                        Handle(data, Oh);
                    }
                }

        }
    }
}
