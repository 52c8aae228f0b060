// Stand-in for the FFImageLoading package: a load started by TaskParameter.Preload().
using System.Threading.Tasks;

namespace FFImageLoading.Work
{
    public class ImageLoaderTask
    {
        private readonly Task _task;

        internal ImageLoaderTask(Task task)
        {
            _task = task;
        }

        /// <summary>
        /// The load that Preload() started; it completes when the image has been read.
        /// </summary>
        public Task RunAsync()
        {
            return _task;
        }
    }
}
