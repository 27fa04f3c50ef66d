/*
 * These tests check helpers that need no database: currency and integer parsing, the start-of-week
 * calculation, MD5 hashing, ForEachAsync, and the Command classes with their argument checks.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using PrepaidMini.Extensions;
using PrepaidMini.Utilities;
using Xunit;

namespace PrepaidMini.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ParseCurrencyReadsTheC2DigitsAsCents()
        {
            // Formatting and then parsing gives back the same amount, so the two helpers agree on
            // the currency format.
            Assert.Equal(1234.56m, 1234.56m.FormatCurrency().ParseCurrency());
            Assert.Equal(1234.56m, "$1,234.56".ParseCurrency());
            // A digit typed after "$0.00" fills the amount in from the right.
            Assert.Equal(0.05m, "$0.005".ParseCurrency());
            // Empty text parses as zero rather than throwing.
            Assert.Equal(0m, "".ParseCurrency());
        }

        /// <summary>
        /// Only whole numbers parse. A decimal, letters, empty text and null all give 0.
        /// </summary>
        [Theory]
        [InlineData("42", 42)]
        [InlineData("4.5", 0)]
        [InlineData("abc", 0)]
        [InlineData("", 0)]
        [InlineData(null, 0)]
        public void ParseIntegerGivesZeroForTextThatIsNotANumber(string text, int expected)
        {
            Assert.Equal(expected, text.ParseInteger());
        }

        [Fact]
        public void StartOfWeekIsMidnightOfTheLatestStartDay()
        {
            // 15 May 2024 is a Wednesday, so with weeks starting on Sunday the result is midnight
            // on Sunday the 12th, three days earlier.
            var wednesday = new DateTime(2024, 5, 15, 13, 45, 0);
            Assert.Equal(new DateTime(2024, 5, 12), wednesday.StartOfWeek(DayOfWeek.Sunday));
            // On the start day itself, only the time is dropped.
            Assert.Equal(new DateTime(2024, 5, 12), new DateTime(2024, 5, 12, 18, 0, 0).StartOfWeek(DayOfWeek.Sunday));
            // Sunday 12 May with weeks starting on Monday goes back six days to the 6th.
            Assert.Equal(new DateTime(2024, 5, 6), new DateTime(2024, 5, 12).StartOfWeek(DayOfWeek.Monday));
        }

        [Fact]
        public void Md5HashIsTheSmsPassword()
        {
            // SmsSender sends (phone + date).Md5Hash(); the value is md5sum's.
            Assert.Equal("2b000475a740bfd9b12ed16f95e2649f", ("3055551234" + "5/15/2024").Md5Hash());
        }

        [Fact]
        public async Task ForEachAsyncHandsOnEveryResult()
        {
            var results = new ConcurrentDictionary<int, string>();

            // The delays make the items finish in the order 1, 2, 3, not in input order. Each
            // handler call receives the item together with its own result.
            await new[] { 3, 1, 2 }.ForEachAsync(async x => { await Task.Delay(x * 10); return "r" + x; }, (x, r) => results[x] = r);

            // The results are sorted before comparing, so the test does not depend on completion
            // order.
            Assert.Equal(new[] { "1r1", "2r2", "3r3" }, results.Select(x => x.Key + x.Value).OrderBy(x => x));
            // This overload takes no result handler.
            await new[] { 1 }.ForEachAsync(Task.FromResult<int>);
        }

        [Fact]
        public void CommandRunsItsActionAsItsPredicateAllows()
        {
            object received = null;
            var command = new Command(x => received = x);
            // Without a predicate, the command can always execute, even with a null parameter.
            Assert.True(command.CanExecute(null));
            command.Execute("x");
            Assert.Equal("x", received);

            var guarded = new Command(_ => { }, x => (string)x == "ok");
            Assert.True(guarded.CanExecute("ok"));
            Assert.False(guarded.CanExecute("no"));

            var runs = 0;
            // The predicate is false, yet Execute still runs the action, so Execute does not
            // consult CanExecute.
            var plain = new Command(() => runs++, () => false);
            plain.Execute(null);
            Assert.Equal((1, false), (runs, plain.CanExecute(null)));

            string typed = null;
            var typedCommand = new Command<string>(x => typed = x, x => x.Length > 1);
            typedCommand.Execute("ab");
            Assert.Equal((true, false, "ab"), (typedCommand.CanExecute("ab"), typedCommand.CanExecute("a"), typed));
        }

        [Fact]
        public void CommandRejectsNullArguments()
        {
            // Every constructor rejects a null action or predicate with ArgumentNullException,
            // including the overloads that take parameterless delegates and the generic
            // Command<T>.
            Assert.Throws<ArgumentNullException>(() => new Command((Action<object>)null));
            Assert.Throws<ArgumentNullException>(() => new Command(_ => { }, (Func<object, bool>)null));
            Assert.Throws<ArgumentNullException>(() => new Command((Action)null));
            Assert.Throws<ArgumentNullException>(() => new Command(null, () => true));
            Assert.Throws<ArgumentNullException>(() => new Command(() => { }, (Func<bool>)null));
            Assert.Throws<ArgumentNullException>(() => new Command<string>(null));
            Assert.Throws<ArgumentNullException>(() => new Command<string>(_ => { }, null));
        }
    }
}
