/*
 * Reads a stored timeline response and checks the values its records derive: count captions, venue
 * icon paths and the newest converted comments. Each test loads its own copy, so changes made in
 * one test do not reach another.
 */
using System.IO;
using System.Linq;
using Calsania.WinRT.API.Models;
using Newtonsoft.Json;
using Xunit;

namespace Calsania.WinRT.Tests
{
    public class VineTimelineResponseTests
    {
        static VineTimeline LoadPage()
        {
            // The file is looked up relative to the working directory.
            string json = File.ReadAllText(Path.Combine("Data", "timeline.json"));
            VineTimelineResponse response = JsonConvert.DeserializeObject<VineTimelineResponse>(json);
            Assert.True(response.success);
            return response.data;
        }

        [Fact]
        public void CountTextsFollowTheCounts()
        {
            VineTimeline page = LoadPage();
            VineRecord first = page.records[0], second = page.records[1];

            Assert.Equal("1 person like this", first.likedCountStr);
            Assert.Equal("", second.likedCountStr);
            // Captions are computed on each read, so changing the count changes the text: 1 gives
            // person, 3 gives people.
            first.likes.count = 3;
            Assert.Equal("3 people like this", first.likedCountStr);
            Assert.Equal("1 revine", first.revinedCountStr);
            Assert.Equal("12,500 revines", second.revinedCountStr);
            Assert.Equal("See 2 older comments", first.seeCommentStr);
            Assert.Equal("", second.seeCommentStr);
        }

        [Fact]
        public void VenueIconFollowsTheCategory()
        {
            VineTimeline page = LoadPage();

            Assert.Equal("ms-appx:///Assets/Venues/NightlifeMainFeedLocationIcon@2x.png", page.records[0].venueUrl);
            Assert.Equal("ms-appx:///Assets/Venues/ResidentialMainFeedLocationIcon@2x.png", page.records[1].venueUrl);
            // The icon is derived from the category name on each read; Tech Startup maps to the
            // office icon.
            page.records[0].venueCategoryShortName = "Tech Startup";
            Assert.Equal("ms-appx:///Assets/Venues/OfficeMainFeedLocationIcon@2x.png", page.records[0].venueUrl);
        }

        [Fact]
        public void NewestCommentsAreTheLastFiveConverted()
        {
            VineTimeline page = LoadPage();

            var comments = page.records[0].newestCommentEntities;
            // Ids 2 through 6 are the last five, in order, and each comment's text gets its author
            // prefixed.
            Assert.Equal(new long?[] { 2, 3, 4, 5, 6 }, comments.Select(c => c.commentId));
            Assert.Equal("u6 hi @Ana", comments[4].content);
            Assert.Empty(page.records[1].newestCommentEntities);
        }
    }
}
