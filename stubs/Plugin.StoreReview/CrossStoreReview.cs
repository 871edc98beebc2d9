// Stands in for Plugin.StoreReview: records and prints each request for a store review.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
    public interface IStoreReview
    {
        Task RequestReview(bool testMode);
    }

    public static class CrossStoreReview
    {
        static int requests;

        public static IStoreReview Current { get; } = new StoreReviewImplementation();

        // How many reviews were requested.
        public static int Requests => requests;

        class StoreReviewImplementation : IStoreReview
        {
            public Task RequestReview(bool testMode)
            {
                Interlocked.Increment(ref requests);
                Console.WriteLine("[store review] requested");
                return Task.CompletedTask;
            }
        }
    }
}
