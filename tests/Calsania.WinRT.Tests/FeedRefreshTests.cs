/*
 * Checks that a failed feed load on the home, channel and single-post models is reported through
 * ErrorLoading and not thrown onto the UI context. Each model is loaded twice and is expected to
 * raise exactly one error, while RecordingContext collects anything an async continuation lets
 * escape.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Calsania.WinRT.API;
using Calsania.WinRT.ViewModels;
using Xunit;

namespace Calsania.WinRT.Tests
{
    public class FeedRefreshTests
    {
        // Stands in for the UI thread's context: what an async void method lets escape ends up here.
        class RecordingContext : SynchronizationContext
        {
            public readonly List<Exception> Escaped = new List<Exception>();

            /// <summary>
            /// Runs each posted callback at once on the posting thread and keeps any exception it
            /// throws.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    Escaped.Add(e);
                }
            }
        }

        [Fact]
        public void FailedRefreshIsReportedAsALoadingError()
        {
            // A client that is not signed in: every timeline request fails.
            App.vineClient = (VineClient)RuntimeHelpers.GetUninitializedObject(typeof(VineClient));
            var context = new RecordingContext();
            // The previous context is saved so the finally block can restore it, and clearing the
            // shared client there keeps this test's setup from reaching other tests.
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                var home = new VineModel();
                int homeErrors = 0;
                home.ErrorLoading += (s, e) => homeErrors++;
                home.LoadVineFeed();
                home.LoadVineFeed();

                var channel = new ExploreModel();
                int channelErrors = 0;
                channel.ErrorLoading += (s, e) => channelErrors++;
                channel.LoadChannel(5);
                channel.LoadChannel(5);

                var post = new SingleVineFeedModel();
                int postErrors = 0;
                post.ErrorLoading += (s, e) => postErrors++;
                post.LoadFeed(7);
                post.LoadFeed(7);

                // Nothing may reach the context, and the second load of each model adds no second
                // error.
                Assert.Empty(context.Escaped);
                Assert.Equal(1, homeErrors);
                Assert.Equal(1, channelErrors);
                Assert.Equal(1, postErrors);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                App.vineClient = null;
            }
        }
    }
}
