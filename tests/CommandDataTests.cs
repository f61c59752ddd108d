/*
 * Builds a command holding every kind of value the client sends, turns it into JSON and parses it
 * back. It checks that the text is stable and that each value keeps its type.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Utilities;
using Astrolords.Datatypes;
using Xunit;

namespace AstroLords.Tests
{
    public class CommandDataTests
    {
        [Fact]
        public void JsonRoundTripKeepsNestedDataListsAndNumberTypes()
        {
            var data = new CommandData(ServerCommand.Login);
            data.SetString("name", "pilot \"one\"\n\u00e9");
            // 1L << 40 is 1099511627776, which is past int's range, so it must come back through
            // GetLong intact.
            data.SetLong("servt", 1L << 40);
            data.SetFloat("scale", 0.5f);
            data.SetBool("autoCreate", true);
            var nested = new CommandData();
            nested.SetInt("level", 3);
            nested.SetArray("ids", new List<int> { 1, 2, 3 });
            data.SetCommandData("lord", nested);
            var item = new CommandData();
            item.SetString("type", "SPY");
            // The list mixes a nested command, plain text and a null entry, and each must survive
            // in its place.
            data.SetArray("items", new ArrayList { item, "text", null });

            string json = data.ToJson();
            CommandData back = CommandDataConverter.FromJsonStringToCommandData(json, "round trip");

            // Serialising the parsed copy must give the same text, so the round trip neither loses
            // nor reorders anything.
            Assert.Equal(json, back.ToJson());
            Assert.Equal(ServerCommand.Login, back.GetServerCommand());
            Assert.Equal("pilot \"one\"\n\u00e9", back.GetString("name"));
            Assert.Equal(1L << 40, back.GetLong("servt"));
            Assert.Equal(0.5f, back.GetFloat("scale"));
            Assert.True(back.GetBool("autoCreate"));
            // Whole numbers that fit come back as boxed ints, as the callers' casts expect.
            Assert.Equal(new object[] { 1, 2, 3 }, back.GetCommandData("lord").GetArray("ids").ToArray());
            ArrayList items = back.GetArray("items");
            Assert.Equal("SPY", ((CommandData)items[0]).GetString("type"));
            Assert.Equal("text", items[1]);
            Assert.Null(items[2]);
        }
    }
}
