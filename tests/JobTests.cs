/*
 * Drives the trainer core through a simulated fight, one xUnit test per option. Each test
 * allocates a zeroed Shared block, starts a fight with Overlay.Fight and passes the block to
 * Core.Init. The test then sets flags, values or press slots in the block, steps frames with
 * Engine.RunFrame, and reads player, gauge and engine state back. Dispose calls Core.Shutdown
 * before freeing the block. Tests never run in parallel because Core's state is static.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using Xunit;

// Core's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Trainer.Tests
{
    /// <summary>a new block and an arcade fight (human on side 0) per test, as the overlay starts one</summary>
    public unsafe class Fight : IDisposable
    {
        /// <summary>
        /// Zeroed memory means every option, press slot and lang start at 0 for each test.
        /// </summary>
        protected readonly Shared* s = (Shared*)NativeMemory.AllocZeroed((nuint)sizeof(Shared));
        protected readonly int init;

        /// <summary>
        /// The fight exists before Init runs, so the first frame already finds a game. The value
        /// Init returns is kept for Job01.
        /// </summary>
        public Fight() { Overlay.Fight(1, 0); init = Core.Init((IntPtr)s, IntPtr.Zero, 0); }
        /// <summary>
        /// Shutdown runs before Free because Init handed the core this block. Job22 and Job23 call
        /// Shutdown themselves before Dispose, so a second Shutdown must be harmless.
        /// </summary>
        public void Dispose() { Core.Shutdown(); NativeMemory.Free(s); }

        protected static PlayerState P(int side) { return ((PlayerManager)GG.Global.player).state[side]; }
        protected static GG.GameGauge2 Gauge { get { return (GG.GameGauge2)GG.Global.gauge2; } }
        protected static GG.GAME_INFO Info { get { return (GG.GAME_INFO)GG.Global.gameInfo; } }
        /// <summary>
        /// Options that take no value read 1. Off clears only the flag and leaves val as it was.
        /// </summary>
        protected void On(int opt, float val = 1) { s->OnFlags[opt] = 1; s->val[opt] = val; }
        protected void Off(int opt) { s->OnFlags[opt] = 0; }
        /// <summary>
        /// Runs k frames; when k is zero or less, no frame runs.
        /// </summary>
        protected static void Frames(int k = 1) { while (k-- > 0) Engine.RunFrame(); }
        protected string Msg { get { return new string(s->msg); } }
    }

    public unsafe class JobTests : Fight
    {
        [Fact]
        public void Job01_InitStartsTheRunnerThatDrivesFrames()
        {
            // Init returns this value when it succeeds.
            Assert.Equal(0x47474331, init);
            // Right after Init, alive and solo are 1, but inGame stays 0 until a frame has run.
            Assert.Equal((1, 1, 0), (s->alive, s->solo, s->inGame));
            Frames();
            Assert.Equal(1, s->inGame);
        }

        [Fact]
        public void Job02_God()
        {
            On(Opt.God);
            P(0).Hp = 50;
            Frames();
            // 188 is full health in this fight: God refills from 50 in a single frame.
            Assert.Equal(188, P(0).Hp);
        }

        [Fact]
        public void Job03_MaxChaos()
        {
            On(Opt.MaxChaos);
            Frames();
            Assert.Equal(64, P(0).Chaos);
        }

        [Fact]
        public void Job04_LowDamage()
        {
            On(Opt.LowDamage);
            Frames();
            // LowDamage lowers defence from 100 to 31. Turning it off restores 100 on the next
            // frame, not only at Shutdown.
            Assert.Equal(31u, P(0).DeffencePoint);
            Off(Opt.LowDamage);
            Frames();
            Assert.Equal(100u, P(0).DeffencePoint);
        }

        [Fact]
        public void Job05_DmgMult()
        {
            On(Opt.DmgMult, 2);
            // Three frames show the multiplier does not compound: the value stays 232 from a base
            // of 100 instead of growing each frame.
            Frames(3);
            Assert.Equal(232u, P(0).AttackPoint);
            // A value of 0 is applied as a real multiplier giving 0, not taken as "off".
            s->val[Opt.DmgMult] = 0;
            Frames();
            Assert.Equal(0u, P(0).AttackPoint);
            Off(Opt.DmgMult);
            Frames();
            Assert.Equal(100u, P(0).AttackPoint);
        }

        [Fact]
        public void Job06_NoDizzy()
        {
            On(Opt.NoDizzy);
            P(0).PiyoCnt = 30;
            Frames();
            Assert.Equal(0, P(0).PiyoCnt);
            P(0).PiyoCnt = 30;
            P(0).IsPiyo = 1;
            Frames();
            // While IsPiyo is 1 the counter is left alone; NoDizzy clears it only before dizziness
            // sets in.
            Assert.Equal(30, P(0).PiyoCnt);
        }

        [Fact]
        public void Job07_RefillOncePerPress()
        {
            P(0).Hp = 50;
            s->press[Opt.Refill] = 1;
            Frames();
            // A press is one-shot: the core clears the slot after acting, so the next frame leaves
            // health at 50.
            Assert.Equal((188, 64, 0), (P(0).Hp, P(0).Chaos, s->press[Opt.Refill]));
            Assert.Equal("Vida y tension al maximo", Msg);
            P(0).Hp = 50;
            Frames();
            Assert.Equal(50, P(0).Hp);
        }

        [Fact]
        public void Job08_WalkSpeed()
        {
            On(Opt.WalkSpeed, 1.5f);
            Frames(3);
            // 1.5 scales the base speeds 1000/800 to 1500/1200.
            Assert.Equal((1500, 1200), (P(0).WalkFrontSpeed, P(0).WalkRearSpeed));
            Off(Opt.WalkSpeed);
            Frames();
            Assert.Equal((1000, 800), (P(0).WalkFrontSpeed, P(0).WalkRearSpeed));
        }

        [Fact]
        public void Job09_Foe1HpInArcadeOnly()
        {
            s->press[Opt.Foe1Hp] = 1;
            Frames();
            Assert.Equal(1, P(1).Hp);
            Assert.Equal("Enemigo a 1 de vida: el siguiente golpe lo tumba", Msg);
            // Mode 2 is training; starting it resets the foe to 188.
            Overlay.Fight(2, 0);
            s->press[Opt.Foe1Hp] = 1;
            Frames();
            Assert.Equal(188, P(1).Hp);
            // In training the press is refused with a message, and the foe's health stays
            // untouched.
            Assert.Equal("Solo en arcade (en entrenamiento el muneco no cae)", Msg);
        }

        [Fact]
        public void Job10_FoeKO()
        {
            On(Opt.FoeKO);
            Frames();
            Assert.Equal(1, P(1).Hp);
            P(1).Hp = 0;
            Frames();
            // FoeKO holds the foe at 1 but never lifts 0 back up, so the knockout can land.
            Assert.Equal(0, P(1).Hp);
            Overlay.Fight(2, 0);
            Frames();
            Assert.Equal(188, P(1).Hp);
        }

        [Fact]
        public void Job11_FoeNoChaos()
        {
            On(Opt.FoeNoChaos);
            P(1).Chaos = 40;
            Frames();
            Assert.Equal(0, P(1).Chaos);
        }

        [Fact]
        public void Job12_FoeNoDef()
        {
            On(Opt.FoeNoDef);
            Frames();
            Assert.Equal(0u, P(1).DeffencePoint);
            Off(Opt.FoeNoDef);
            Frames();
            Assert.Equal(100u, P(1).DeffencePoint);
        }

        [Fact]
        public void Job13_FoeDizzy()
        {
            On(Opt.FoeDizzy);
            Frames();
            Assert.Equal(0u, P(1).PiyoEnduro);
            Off(Opt.FoeDizzy);
            Frames();
            Assert.Equal(50u, P(1).PiyoEnduro);
        }

        [Fact]
        public void Job14_InfTime()
        {
            On(Opt.InfTime);
            Frames();
            Gauge.fgTime = 50;
            Frames();
            // With InfTime on, 50 is lifted back to 99.
            Assert.Equal(99, Gauge.fgTime);
            Gauge.fgTime = 120;
            Frames();
            Gauge.fgTime = 100;
            Frames();
            // The highest value seen wins: after the timer was 120, setting 100 is pushed back up
            // to 120.
            Assert.Equal(120, Gauge.fgTime);
            Off(Opt.InfTime);
            Gauge.fgTime = 50;
            Frames();
            Assert.Equal(50, Gauge.fgTime);
            Overlay.Fight(2, 0);
            On(Opt.InfTime);
            Frames();
            Gauge.fgTime = 50;
            Frames();
            // In training InfTime has no effect.
            Assert.Equal(50, Gauge.fgTime);
        }

        [Fact]
        public void Job15_OneRound()
        {
            On(Opt.OneRound);
            Frames();
            Assert.Equal(1, P(0).Wins);
        }

        [Fact]
        public void Job16_GameSpeed()
        {
            On(Opt.GameSpeed, 1.5f);
            Frames();
            // Speed 1.5 turns vsync off and targets 90 fps, which is 60 × 1.5.
            Assert.Equal((0, 90), (QualitySettings.vSyncCount, Application.targetFrameRate));
            s->val[Opt.GameSpeed] = 0.1f;
            Frames();
            // 0.1 would give 6 fps; it is clamped up to 15.
            Assert.Equal(15, Application.targetFrameRate);
            s->val[Opt.GameSpeed] = 5;
            Frames();
            // 5 would give 300 fps; it is clamped down to 240.
            Assert.Equal(240, Application.targetFrameRate);
            Off(Opt.GameSpeed);
            Frames();
            // Off restores vsync 1 and the engine's default of -1.
            Assert.Equal((1, -1), (QualitySettings.vSyncCount, Application.targetFrameRate));
        }

        /// <summary>
        /// Reads the force flag of key slot 0, the 1P side.
        /// </summary>
        static bool Ichigeki { get { return ((GG.KeyManager)GG.Global.key).gKey[0].isForceIchigekiSuccess; } }

        [Fact]
        public void Job17_IchigekiOn1POnly()
        {
            On(Opt.Ichigeki);
            Frames();
            Assert.True(Ichigeki);
            Off(Opt.Ichigeki);
            Frames();
            Assert.False(Ichigeki);

            Overlay.Fight(1, 1);
            int seq = s->msgSeq;
            On(Opt.Ichigeki);
            Frames(2);
            // With the human on side 1 the flag stays false.
            Assert.False(Ichigeki);
            // Over two frames the refusal is posted once, not once per frame.
            Assert.Equal(seq + 1, s->msgSeq);
            Assert.Equal("El golpe letal forzado solo funciona jugando en el lado 1P", Msg);
            Off(Opt.Ichigeki);
            Frames();
            On(Opt.Ichigeki);
            Frames();
            // Turning the option off and on again posts the message again.
            Assert.Equal(seq + 2, s->msgSeq);
        }

        [Fact]
        public void Job18_WhoIsWho()
        {
            On(Opt.God);
            Overlay.Fight(1, 1);
            P(0).Hp = P(1).Hp = 50;
            Frames();
            // God follows the human side: with the human on side 1, only P(1) is refilled.
            Assert.Equal((50, 188), (P(0).Hp, P(1).Hp));

            Overlay.Fight(2, 1); // training: side 0 whatever Chara says
            P(0).Hp = 50;
            Frames();
            Assert.Equal(188, P(0).Hp);

            Overlay.Fight(0, 0);
            Frames();
            // Mode 0 is not a fight the core acts on.
            Assert.Equal(0, s->inGame);
        }

        [Fact]
        public void Job19_TickAppliesWhenNoFrameRuns()
        {
            Frames();
            On(Opt.God);
            P(0).Hp = 50;
            Core.Tick();
            // Tick bumps alive each call but does not apply options while frames are running.
            Assert.Equal((2, 50), (s->alive, P(0).Hp));
            Thread.Sleep(300);
            Core.Tick();
            // After 300 ms without a frame, Tick applies the options itself.
            Assert.Equal((3, 188), (s->alive, P(0).Hp));
        }

        [Fact]
        public void Job20_StateForTheMenu()
        {
            P(0).Hp = 100;
            P(1).Hp = 150;
            P(0).Chaos = 20;
            Gauge.fgTime = 77;
            Frames();
            // Each frame copies the mode, both health values, chaos and the timer into the block
            // for the menu.
            Assert.Equal((1, 1, 100, 150, 20, 77f), (s->inGame, s->mode, s->myHp, s->foeHp, s->myChaos, s->timer));
        }

        [Fact]
        public void Job21_MessagesInTheMenusLanguageAndErrorsOnceASecond()
        {
            s->lang = 1;
            s->press[Opt.Refill] = 1;
            Frames();
            // lang 1 switches messages from Spanish to English.
            Assert.Equal("Health and tension maxed", Msg);

            GG.Global.referee = new object(); // lacks GetStageWinPoint, as after a game update
            On(Opt.OneRound);
            Frames(3);
            // The OneRound failure repeats over three frames but is reported once: errSeq is 1.
            Assert.Equal(1, s->errSeq);
            // The error text is the feature's prefix followed by the exception message.
            Assert.Equal("Asaltos: " + new MissingMethodException("System.Object", "GetStageWinPoint").Message, new string(s->err));
            Thread.Sleep(1000);
            GG.Global.gameInfo = new object();
            Frames();
            // After a second has passed, a new failure in reading the fight context is reported
            // and inGame drops to 0.
            Assert.Equal((2, 0), (s->errSeq, s->inGame));
            Assert.StartsWith("Contexto: ", new string(s->err));
        }

        [Fact]
        public void Job22_AchievementsPausedWhileLoaded()
        {
            var steam = Achievement.steam_mngr;
            Frames();
            // While the core is loaded the achievements manager is nulled, and a message says so.
            Assert.Null(Achievement.steam_mngr);
            Assert.Equal("Logros en pausa mientras el trainer este cargado", Msg);
            Core.Shutdown();
            // Shutdown puts back the same instance.
            Assert.Same(steam, Achievement.steam_mngr);
        }

        [Fact]
        public void Job23_ShutdownPutsEverythingBack()
        {
            var steam = Achievement.steam_mngr;
            foreach (int opt in new[] { Opt.LowDamage, Opt.DmgMult, Opt.WalkSpeed, Opt.FoeNoDef, Opt.FoeDizzy, Opt.GameSpeed, Opt.God })
                On(opt, 2);
            Frames();
            Core.Shutdown();
            // Shutdown returns every changed value to its original in one call.
            Assert.Equal((100u, 100u, 1000, 800), (P(0).DeffencePoint, P(0).AttackPoint, P(0).WalkFrontSpeed, P(0).WalkRearSpeed));
            Assert.Equal((100u, 50u), (P(1).DeffencePoint, P(1).PiyoEnduro));
            Assert.Equal((1, -1), (QualitySettings.vSyncCount, Application.targetFrameRate));
            Assert.Same(steam, Achievement.steam_mngr);

            P(0).Hp = 50;
            Frames();
            Core.Tick();
            // After Shutdown neither frames nor Tick touch the game, and alive stops counting.
            Assert.Equal((50, 1), (P(0).Hp, s->alive));
        }
    }
}
