// Stand-in for the overlay and the menu, which can't be had here. Like the overlay it maps the
// Shared block and calls Core.Init, Core.Tick and Core.Shutdown; like the menu it writes options
// and shows state, messages and errors; the engine's frames and the game's side of a fight come
// from the stand-ins beside it. One command a line from standard input.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Trainer
{
    public static unsafe class Overlay
    {
        const string Usage = "usage: fight arcade [0|1] | fight training | fight none | on N | off N | val N X | press N"
            + " | lang es|en | set SIDE FIELD VALUE | set time VALUE | frame [K] | tick | show | quit";

        /// <summary>a new fight as the game starts one: mode 1 arcade, 2 training, 0 none (title screen)</summary>
        public static void Fight(int mode, int human)
        {
            bool on = mode != 0;
            GG.Global.gameInfo = on ? new GG.GAME_INFO { GameMode = mode, Chara = new[] { new GG.CHARA_DATA { IsCpu = human != 0 }, new GG.CHARA_DATA { IsCpu = human != 1 } } } : null;
            GG.Global.player = on ? new PlayerManager() : null;
            GG.Global.gauge2 = on ? new GG.GameGauge2() : null;
            GG.Global.referee = on ? new GG.Referee() : null;
            GG.Global.key = on ? new GG.KeyManager() : null;
        }

        static void Main()
        {
            var s = (Shared*)NativeMemory.AllocZeroed((nuint)sizeof(Shared));
            Fight(1, 0);
            Console.WriteLine("Core.Init -> 0x" + Core.Init((IntPtr)s, IntPtr.Zero, 0).ToString("X8"));
            int msgSeq = 0, errSeq = 0;
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0) continue;
                try { Run(s, w); }
                catch (SystemException) // an unknown word, a missing or bad number, a field or fight that isn't there
                {
                    Console.WriteLine(Usage);
                    continue;
                }
                Console.WriteLine("inGame={0} mode={1} myHp={2} foeHp={3} myChaos={4} timer={5} alive={6}",
                    s->inGame, s->mode, s->myHp, s->foeHp, s->myChaos, s->timer, s->alive);
                if (s->msgSeq != msgSeq) { msgSeq = s->msgSeq; Console.WriteLine("msg: " + new string(s->msg)); }
                if (s->errSeq != errSeq) { errSeq = s->errSeq; Console.WriteLine("err: " + new string(s->err)); }
            }
            Core.Shutdown();
            Console.WriteLine("Core.Shutdown");
            Show();
        }

        static void Run(Shared* s, string[] w)
        {
            switch (w[0])
            {
                case "fight" when w[1] == "arcade": Fight(1, w.Length > 2 ? Num(w[2], 2) : 0); break;
                case "fight" when w[1] == "training": Fight(2, 0); break;
                case "fight" when w[1] == "none": Fight(0, 0); break;
                case "on": s->OnFlags[Num(w[1], Opt.Count)] = 1; break;
                case "off": s->OnFlags[Num(w[1], Opt.Count)] = 0; break;
                case "val": s->val[Num(w[1], Opt.Count)] = float.Parse(w[2], CultureInfo.InvariantCulture); break;
                case "press": s->press[Num(w[1], Opt.Count)] = 1; break;
                case "lang" when w[1] == "es" || w[1] == "en": s->lang = w[1] == "es" ? 0 : 1; break;
                case "set" when w[1] == "time": ((GG.GameGauge2)GG.Global.gauge2).fgTime = int.Parse(w[2]); break;
                case "set":
                    var f = typeof(PlayerState).GetField(w[2]) ?? throw new FormatException();
                    f.SetValue(State(Num(w[1], 2)), Convert.ChangeType(w[3], f.FieldType));
                    break;
                case "frame": for (int k = w.Length > 1 ? Num(w[1], int.MaxValue) : 1; k > 0; k--) Engine.RunFrame(); break;
                case "tick": Core.Tick(); break;
                case "show": Show(); break;
                default: throw new FormatException();
            }
        }

        /// <summary>a number from 0 to below max</summary>
        static int Num(string word, int max)
        {
            int n = int.Parse(word);
            if (n < 0 || n >= max) throw new FormatException();
            return n;
        }

        static PlayerState State(int side) { return ((PlayerManager)GG.Global.player).state[side]; }

        static void Show()
        {
            if (GG.Global.player != null)
                for (int side = 0; side < 2; side++)
                {
                    Console.Write("side " + side + ":");
                    foreach (var f in typeof(PlayerState).GetFields()) Console.Write(" " + f.Name + "=" + f.GetValue(State(side)));
                    Console.WriteLine();
                }
            if (GG.Global.gauge2 != null)
                Console.WriteLine("fgTime=" + ((GG.GameGauge2)GG.Global.gauge2).fgTime
                    + " isForceIchigekiSuccess=" + ((GG.KeyManager)GG.Global.key).gKey[0].isForceIchigekiSuccess);
            Console.WriteLine("targetFrameRate=" + Application.targetFrameRate + " vSyncCount=" + QualitySettings.vSyncCount
                + " steam_mngr " + (Achievement.steam_mngr != null ? "set" : "null"));
        }
    }
}
