/*
 * Checks the explicit conversion from CommentRecord to RichComment: the author's name is prefixed
 * to the text with a mention entity over it, and the other entity ranges move right by the prefix
 * length.
 */
using System;
using System.Collections.Generic;
using Calsania.WinRT.API.Models;
using Xunit;

namespace Calsania.WinRT.Tests
{
    public class RichCommentTests
    {
        static CommentRecord Comment(params Entity[] entities)
        {
            return new CommentRecord
            {
                commentId = 9,
                userId = 42,
                username = "bob",
                comment = "hey @amy",
                created = new DateTime(2014, 3, 3),
                entities = new List<Entity>(entities)
            };
        }

        [Fact]
        public void AuthorIsMentionedFirstAndOtherEntitiesShift()
        {
            // Range 4 to 8 covers @amy in the original text hey @amy.
            var amy = new Entity { type = "mention", link = "vine://user-id/7", range = new List<int> { 4, 8 } };

            RichComment rich = (RichComment)Comment(amy);

            Assert.Equal("bob hey @amy", rich.content);
            Assert.Equal(2, rich.entities.Count);
            Assert.Equal("mention", rich.entities[0].type);
            Assert.Equal("vine://user-id/42", rich.entities[0].link);
            // The prefix bob plus a space is 4 characters, so amy's 4 to 8 becomes 8 to 12; the
            // author mention covers 0 to 3 and carries a third value, -1.
            Assert.Equal(new List<int> { 0, 3, -1 }, rich.entities[0].range);
            Assert.Equal(new List<int> { 8, 12 }, rich.entities[1].range);
            Assert.Equal("@amy", rich.content.Substring(8, 4));
            Assert.Equal(9, rich.commentId);
            Assert.Equal(42, rich.userId);
        }

        [Fact]
        public void AlreadyConvertedCommentIsLeftAsIs()
        {
            // An entity already holding the author mention range 0, 3, -1 leads the conversion to
            // keep the text and entities unchanged.
            var mention = new Entity { type = "mention", link = "vine://user-id/42", range = new List<int> { 0, 3, -1 } };
            CommentRecord record = Comment(mention);
            record.comment = "bob hey";

            RichComment rich = (RichComment)record;

            Assert.Equal("bob hey", rich.content);
            Assert.Single(rich.entities);
            Assert.Equal(new List<int> { 0, 3, -1 }, rich.entities[0].range);
        }
    }
}
