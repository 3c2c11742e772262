/*
 * Checks the rules beneath the options: how Forcer keeps and gives back an original value, which
 * fights count as the player's, how the human side is found when Chara is null, and how
 * ReflectionAccess fails and picks overloads. The tests reuse the Fight fixture.
 */
using System;
using Xunit;

namespace Trainer.Tests
{
    public unsafe class RuleTests : Fight
    {
        [Fact]
        public void ForcerTakesTheOriginalOnceAndGivesItBackOnlyOverItsOwnWrite()
        {
            // Trace: 1000 becomes 2000; a second Apply stays 2000 because the original is kept.
            // The game writes 500, which becomes the new original, giving 1000. Moving to b puts
            // 500 back on a. The game then sets b to 7, so Restore leaves that value alone.
            var f = new Forcer("WalkFrontSpeed", false);
            PlayerState a = new PlayerState(), b = new PlayerState();
            f.Apply(a, o => o * 2);
            f.Apply(a, o => o * 2);
            Assert.Equal(2000, a.WalkFrontSpeed);
            a.WalkFrontSpeed = 500; // the game changed it: the new original
            f.Apply(a, o => o * 2);
            Assert.Equal(1000, a.WalkFrontSpeed);
            f.Apply(b, o => o * 2); // a new object: the old one gets its value back first
            Assert.Equal((500, 2000), (a.WalkFrontSpeed, b.WalkFrontSpeed));
            b.WalkFrontSpeed = 7;
            f.Restore();
            Assert.Equal(7, b.WalkFrontSpeed);
        }

        [Theory]
        [InlineData(false, false, 1)] // two humans
        [InlineData(true, true, 1)]   // two CPUs
        [InlineData(false, true, 3)]  // another mode
        public void NoFightIsMineWithoutExactlyOneCpuInArcadeOrTraining(bool cpu0, bool cpu1, int mode)
        {
            On(Opt.God);
            Info.Chara[0].IsCpu = cpu0;
            Info.Chara[1].IsCpu = cpu1;
            Info.GameMode = mode;
            P(0).Hp = P(1).Hp = 50;
            Frames();
            Assert.Equal((0, 50, 50), (s->inGame, P(0).Hp, P(1).Hp));
        }

        [Fact]
        public void WithoutCharaManOrCpuMarksTheCpu()
        {
            On(Opt.God);
            Info.Chara = null;
            P(0).ManOrCPU = 1;
            P(0).Hp = P(1).Hp = 50;
            Frames();
            // ManOrCPU 1 marks side 0 as the CPU, so the human is on side 1 and only P(1) is
            // refilled.
            Assert.Equal((50, 188), (P(0).Hp, P(1).Hp));
        }

        /// <summary>
        /// Two overloads of M, so Call must choose one by argument count.
        /// </summary>
        class Arity
        {
            public int M() { return 0; }
            public int M(int x) { return x; }
        }

        [Fact]
        public void ReflectionAccessThrowsOnWhatIsMissingAndKeepsAritiesApart()
        {
            // Missing names raise the standard reflection exceptions instead of returning null.
            Assert.Throws<TypeLoadException>(() => ReflectionAccess.FindGameType("GG.Missing"));
            Assert.Throws<MissingFieldException>(() => ReflectionAccess.Get(new PlayerState(), "Missing"));
            Assert.Throws<MissingMethodException>(() => ReflectionAccess.Call(new GG.Referee(), "Missing"));
            var a = new Arity();
            Assert.Equal(0, ReflectionAccess.Call(a, "M"));
            Assert.Equal(5, ReflectionAccess.Call(a, "M", 5));
        }
    }
}
