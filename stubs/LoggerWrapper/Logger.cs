// Stand-in for LoggerWrapper, the native big-data analytics logger that the schools "renrato" and
// "brimevex" use, which no registry serves. A plain stand-in: it opens an instance but can reach no
// analytics server, so every event it is given is refused (doLog returns -1) and the caller keeps it
// in its own log file.
namespace LoggerWrapper
{
    public struct MCommon
    {
        public string appId;
        public string appVersion;
        public string platformId;
    }

    public struct MMessage
    {
        public string userId;
        public string @event;
        public string moduleId;
        public string inputData;
        public string extensions;
        public string objectId;
        public string objectType;
        public bool completion;
        public string timestamp;
    }

    public class Logger
    {
        public bool IsCreated { get; private set; }

        public int CreatInstance(ref MCommon common)
        {
            IsCreated = true;
            return 0;
        }

        public void DestroyInstance()
        {
            IsCreated = false;
        }

        public int doLog(ref MMessage message)
        {
            return -1;
        }
    }
}
