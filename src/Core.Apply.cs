using System;
using UnityEngine;

namespace Trainer
{
    public static partial class Core
    {
        static Forcer[] Forcers { get { return new[] { myDef, myAtk, myWalkF, myWalkR, foeDef, foeDizzy }; } }

        // ------------------------ menu commands -------------------------

        static unsafe bool On(int i) { return S->OnFlags[i] != 0; }
        static unsafe float Val(int i) { return S->val[i]; }

        /// <summary>takes one press: press[i] goes back to 0, so one press acts once.</summary>
        static unsafe bool Pressed(int i)
        {
            if (S->press[i] == 0) return false;
            S->press[i] = 0;
            return true;
        }

        // ----------------------- messages / errors ------------------------

        static unsafe void Msg(string es, string en)
        {
            Put(S->msg, 160, Es ? es : en);
            S->msgSeq++;
        }

        /// <summary>
        /// at most one error a second: Every and Values would repeat a failing write every frame.
        /// </summary>
        static unsafe void Err(string tag, Exception e)
        {
            float now = Time.realtimeSinceStartup;
            if (now < nextErr) return;
            nextErr = now + 1f;
            Put(S->err, 300, tag + ": " + e.Message);
            S->errSeq++;
        }

        // ---------------------------- frame -----------------------------

        static unsafe void Apply(bool late)
        {
            BlockAchievements();
            Ctx c = new Ctx();
            bool inFight = false;
            try { inFight = GetCtx(out c); }
            catch (Exception e) { Err("Contexto", e); }
            if (!inFight)
            {
                // that fight's objects are gone: nothing to write back into them.
                S->inGame = 0;
                foreach (var f in Forcers) f.Forget();
                return;
            }

            S->inGame = 1;
            S->mode = c.mode;
            // Every runs on both passes, so what the game wrote in its own Update is put back in
            // LateUpdate.
            Every(c);
            if (!late)
            {
                Buttons(c);
                Values(c);
                // was[] is the last frame's state for the next one (Ichigeki reads it).
                for (int i = 0; i < Opt.Count; i++) was[i] = On(i);
            }
            Safe("Estado", () => {
                S->myHp = Hp(c, c.me);
                S->foeHp = Hp(c, c.foe);
                S->myChaos = ReflectionAccess.GetI(c.States[c.me], "Chaos");
                S->timer = c.gauge2 != null ? ReflectionAccess.GetI(c.gauge2, "fgTime") : 0;
            });
        }

        /// <summary>
        /// The overlay calls this before it unloads the trainer: every forced value, the game speed
        /// and the achievements go back, and later Frame/Tick calls do nothing.
        /// </summary>
        public static unsafe void Shutdown()
        {
            foreach (var f in Forcers) f.Restore();
            RestoreSpeed();
            RestoreAchievements();
            if (runnerGo != null) { UnityEngine.Object.Destroy(runnerGo); runnerGo = null; }
            S = null;
        }
    }
}
