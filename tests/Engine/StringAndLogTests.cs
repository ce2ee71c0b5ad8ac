/*
 * Checks that the engine's number parsers split text on spaces, turn unreadable tokens into zero
 * and give null for empty or null text, and that its logger writes into the working folder.
 */
using System;
using RXEngine;
using Xunit;

namespace Tests.Engine
{
    public class StringAndLogTests
    {
        [Fact]
        public void StringHelperSplitsOnSpacesAndZeroesBadTokens()
        {
            Assert.Equal(new float[] { 1, 2.5f, 0, -3 }, RXStringHelper.ConvertStringToFloatArray("1  2.5 x -3"));
            // "1.5" is not an integer, so it also becomes 0 instead of being rounded.
            Assert.Equal(new int[] { 3, 0, 4, 0 }, RXStringHelper.ConvertStringToIntArray(" 3 a 4 1.5"));
            Assert.Null(RXStringHelper.ConvertStringToFloatArray(""));
            Assert.Null(RXStringHelper.ConvertStringToIntArray(null));
        }

        [Fact]
        public void LoggerWritesRXLogInTheWorkingFolder()
        {
            TestEngine.EnterNewFolder(TestEngine.Root);
            RXLogger log = new RXLogger();
            log.Write("a ");
            log.WriteLine("b");
            // The logger keeps the file open and flushes every call, so it can be read now.
            Assert.Equal("Logger Started" + Environment.NewLine + "a b" + Environment.NewLine, TestEngine.Log());
        }
    }
}
