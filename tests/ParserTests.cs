using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    public class ParserTests
    {
        /// <summary>
        /// Casts the deserialized root to IDictionary, so any JSON passed here must be an object,
        /// not an array.
        /// </summary>
        static IDictionary Obj(string json) { return (IDictionary)Json.Deserialize(json); }

        /// <summary>
        /// The only "}" in this level is its closing brace and "101" occurs only as its id, so
        /// Replace on "}" appends a field at the end and Replace on "101" changes just the id.
        /// </summary>
        const string Level = "{\"id\":101,\"order\":3,\"word1\":\"cat\",\"word2\":\"act\",\"word3\":null,\"possible_words\":[\"at\",\"TA\"],\"coin_word\":2,"
            + "\"clue_price\":120,\"ad_level\":1,\"patch\":\"7\",\"crossword\":\"cat|H|0|0\",\"room_id\":3,\"painting_total_index\":4,\"painting_level\":1,\"image_url\":\"x.png\"}";

        [Fact]
        public void EventResultKeepsLevelOrderAndFindsTheNextLevel()
        {
            // Level 101 is completed and 102 is not, so the asserts expect 102 as the next level
            // and a share of 1 in 2, that is 0.5.
            string ev = "{\"event\":{\"id\":5,\"event_name\":\"Spring\",\"seconds_left\":3600,\"complete_reward\":50,\"link_reward\":20,\"event_claimed\":0,\"event_link_claimed\":1},"
                + "\"levels\":[" + Level.Replace("}", ",\"completed\":1}") + "," + Level.Replace("101", "102").Replace("}", ",\"completed\":0}") + "]}";
            var result = EventResult.Parse(Obj(ev));
            Assert.Equal(5, result.Id);
            Assert.False(result.EventRewardClaimed);
            Assert.True(result.EventLinkRewardClaimed);
            Assert.Equal(102, result.NextLevel.LevelId);
            Assert.Equal(0.5f, result.PercentCompleted);
            Assert.False(result.EventCompleted);
            Assert.True(EventResult.Parse(Obj(ev.Replace("\"completed\":0", "\"completed\":1"))).EventCompleted);
            // An event object without its flag fields is rejected, not parsed with default values.
            Assert.Throws<FormatException>(() => EventResult.Parse(Obj("{\"event\":{\"id\":5},\"levels\":[]}")));
        }

        [Fact]
        public void TodoListParsesItemsAndRejectsAMissingFlag()
        {
            var todo = UserMetaGameTodo.Parse(Obj("{\"todos\":[{\"id\":1,\"order_no\":1,\"stars_price\":2,\"new_day\":0,\"completed\":1,\"name\":\"Fix the sofa\",\"item_id\":\"sofa\",\"post_task_id\":\"task_sofa\"},"
                + "{\"id\":2,\"order_no\":2,\"stars_price\":1,\"new_day\":1,\"completed\":0,\"name\":\"Lamp\",\"item_id\":\"lamp\",\"post_task_id\":null}]}"));
            Assert.Equal(2, todo.Items.Count);
            Assert.True(todo.Items[0].Completed);
            Assert.Equal("task_sofa", todo.Items[0].TaskId);
            Assert.True(todo.Items[1].NewDay);
            Assert.Null(todo.Items[1].TaskId);
            Assert.Throws<FormatException>(() => UserMetaGameTodo.Parse(Obj("{\"todos\":[{\"id\":1}]}")));
        }

        [Fact]
        public void ShopParsesItemsAndRejectsAMissingFlag()
        {
            var shop = new ShopResults();
            shop.ParseJson((IList)Json.Deserialize("[{\"id\":1,\"coins\":100,\"sale\":0,\"most_popular\":1,\"most_valueable\":0,\"android_sku\":\"wordington_coinpack1\",\"local_name\":\"Pile\",\"local_coins_text\":\"100\"}]"));
            Assert.Equal(100, shop.Items[0].Coins);
            Assert.True(shop.Items[0].MostPopular);
            Assert.Equal("Pile", shop.Items[0].Name);
            Assert.Throws<FormatException>(() => new ShopResults().ParseJson((IList)Json.Deserialize("[{\"id\":1}]")));
        }

        [Fact]
        public void ServerSessionResultsToleratesMissingValues()
        {
            // Coins arrive as the string "40" and still read as 40. last_change_date counts
            // seconds after the Unix epoch, so 86400 is one day, 2 January 1970.
            var s = ServerSessionResults.Parse(Obj("{\"coins\":\"40\",\"score\":3,\"last_change_date\":86400}"));
            Assert.Equal(40, s.Coins);
            Assert.Equal(new DateTime(1970, 1, 2), s.LastChange);
            // With every key absent, the result holds zero coins and the epoch itself instead of
            // throwing.
            var empty = ServerSessionResults.Parse(Obj("{}"));
            Assert.Equal(0, empty.Coins);
            Assert.Equal(new DateTime(1970, 1, 1), empty.LastChange);
        }

    }
}
