/*
 * Applies per-frame changes to a running Unity game's fighter state, driven by flags and values in
 * a block of memory shared with other processes. Init stores the block pointer and creates a
 * hidden Runner, whose Update and LateUpdate calls go to Core.Frame. Tick lets an outside
 * heartbeat run the same work when Unity stops calling Frame. GetCtx finds the game's static
 * globals and the two player states through ReflectionAccess, which caches field and method
 * lookups by type and name. Every, Buttons and Values then write fields; Forcer objects keep the
 * value they replaced so that switching an option off can put it back.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

// The game lives in the plain assembly "Assembly-CSharp". We reach its global state
// through the static backing fields of GG.Global:
//
//   GG.Global.<gameInfo>k__BackingField   (GameMode, Chara)
//   GG.Global.<player>k__BackingField     (state[2] = PlayerState per slot)
//
// PlayerState fields (Hp, Chaos, PiyoCnt...) are touched by name with reflection,
// not with hardcoded offsets.
namespace Trainer
{
    /// <summary>
    /// Hidden component whose two Unity callbacks both feed Core.Frame; the flag tells Frame
    /// whether the call came from LateUpdate.
    /// </summary>
    public class Runner : MonoBehaviour
    {
        void Update()     { Core.Frame(false); }
        void LateUpdate() { Core.Frame(true); }
    }

    // ================= small reflection layer =================

    public static class ReflectionAccess
    {
        /// <summary>
        /// Both flag sets include non-public members because fields such as the auto-property
        /// backing fields of GG.Global are not public.
        /// </summary>
        const BindingFlags I = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        const BindingFlags St = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;

        /// <summary>
        /// Set on the first successful scan and kept for the process, so later lookups skip the
        /// assembly loop.
        /// </summary>
        static Assembly game;
        /// <summary>
        /// Keyed by full type name plus member name (plus argument count for methods), so each
        /// reflection lookup is paid for only once per type.
        /// </summary>
        static readonly Dictionary<string, FieldInfo> fields = new Dictionary<string, FieldInfo>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// While the game assembly is not yet loaded, every call scans again and throws. An unknown
        /// type name throws TypeLoadException instead of returning null, so callers either get a
        /// type or land in their catch.
        /// </summary>
        public static Type FindGameType(string name)
        {
            if (game == null)
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                    if (a.GetName().Name == "Assembly-CSharp") { game = a; break; }
            if (game == null) throw new Exception("Assembly-CSharp no cargado");
            var t = game.GetType(name);
            if (t == null) throw new TypeLoadException(name);
            return t;
        }

        // the cache is keyed by type+name.
        static FieldInfo F(Type t, string name, bool stat)
        {
            // For type GG.PlayerState and name Hp the key is "GG.PlayerState.Hp". Instance and
            // static lookups use the same key form, so whichever binding is cached first is
            // returned for that name.
            var key = t.FullName + "." + name;
            FieldInfo f;
            if (fields.TryGetValue(key, out f)) return f;
            f = t.GetField(name, stat ? St : I);
            // A missing field throws instead of caching null, so the next call repeats the
            // reflection lookup.
            if (f == null) throw new MissingFieldException(t.FullName, name);
            fields[key] = f;
            return f;
        }

        /// <summary>
        /// The lookup uses the runtime type from o.GetType(), so a null object throws
        /// NullReferenceException before any field is searched.
        /// </summary>
        public static object Get(object o, string name) { return F(o.GetType(), name, false).GetValue(o); }
        /// <summary>any integer (sbyte/short/int/uint) as int</summary>
        public static int GetI(object o, string name) { return Convert.ToInt32(Get(o, name)); }
        /// <summary>any integer (sbyte/short/int/uint) as uint - e.g. DeffencePoint is uint</summary>
        public static uint GetU(object o, string name) { return Convert.ToUInt32(Get(o, name)); }
        /// <summary>
        /// Callers cast to int or uint first so the boxed value matches the field's declared type.
        /// </summary>
        public static void Set(object o, string name, object v) { F(o.GetType(), name, false).SetValue(o, v); }
        /// <summary>
        /// Static variants pass null as the instance and share the same cache as instance lookups.
        /// </summary>
        public static object SGet(Type t, string name) { return F(t, name, true).GetValue(null); }
        public static void SSet(Type t, string name, object v) { F(t, name, true).SetValue(null, v); }

        /// <summary>
        /// instance method by name and arity, cached per type.
        /// </summary>
        public static object Call(object o, string name, params object[] args)
        {
            var t = o.GetType();
            // For ChangeGaugeWidth2 called with two arguments on GG.GameGauge2, the key is
            // "GG.GameGauge2::ChangeGaugeWidth2/2".
            var key = t.FullName + "::" + name + "/" + args.Length;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                // The first method with a matching name and parameter count wins; overloads with
                // the same count are not told apart by parameter types.
                foreach (var mi in t.GetMethods(I))
                    if (mi.Name == name && mi.GetParameters().Length == args.Length) { m = mi; break; }
                if (m == null) throw new MissingMethodException(t.FullName, name);
                methods[key] = m;
            }
            // Invoke wraps exceptions thrown by the target in TargetInvocationException; callers
            // catch plain Exception.
            return m.Invoke(o, args);
        }
    }

    // ============================================================
    // Writes a field of a foreign object, remembering the original value so it can be restored.
    // ============================================================
    public class Forcer
    {
        readonly string field;
        readonly bool unsigned;
        object target;
        /// <summary>
        /// orig holds the value seen before the first write, set holds the last value written, and
        /// active says whether target carries a write that Restore can undo.
        /// </summary>
        long orig;
        long set;
        bool active;

        public Forcer(string field, bool unsigned) { this.field = field; this.unsigned = unsigned; }

        /// <summary>
        /// Called every frame while an option is on. calc always receives the saved original, never
        /// the current value, so a multiplier does not compound. Example: with orig 100 and o =&gt;
        /// o * 2, each call writes 200. If the game changes the field to 150, cur no longer equals
        /// set, so 150 becomes the new original and 300 is written.
        /// </summary>
        public void Apply(object st, Func<long, long> calc)
        {
            // The unsigned flag picks GetU so a uint field keeps its full range inside the long.
            long cur = unsigned ? ReflectionAccess.GetU(st, field) : ReflectionAccess.GetI(st, field);
            // we take the "original" value again if the object changed or someone else changed the field
            if (!active || st != target || cur != set)
            {
                // When the target object changes, the write on the old object is undone first.
                if (active && st != target) Restore();
                target = st;
                orig = cur;
                active = true;
            }
            set = calc(orig);
            if (unsigned)
            {
                // Negative results are clamped to 0, so a calc returning -5 writes 0 instead of
                // wrapping to a huge uint.
                if (set < 0) set = 0;
                ReflectionAccess.Set(st, field, (uint)set);
            }
            else ReflectionAccess.Set(st, field, (int)set);
        }

        /// <summary>
        /// Returns at once when nothing is active, so callers can run it every frame while an
        /// option is off. active is cleared before the read, so a read that throws still leaves the
        /// Forcer idle.
        /// </summary>
        public void Restore()
        {
            if (!active) return;
            active = false;
            try
            {
                long cur = unsigned ? ReflectionAccess.GetU(target, field) : ReflectionAccess.GetI(target, field);
                // only restore if no one has changed it since (e.g. the whole state was replaced by rematch)
                if (cur == set)
                {
                    if (unsigned) ReflectionAccess.Set(target, field, (uint)orig);
                    else ReflectionAccess.Set(target, field, (int)orig);
                }
            }
            catch { /* the object may already be gone */ }
            target = null;
        }

        /// <summary>
        /// Drops the record without writing anything back, leaving the field as the game now has
        /// it.
        /// </summary>
        public void Forget() { active = false; target = null; }
    }

    public static partial class Core
    {
        const int HP_MAX = 188;      // max life
        const int CHAOS_MAX = 64;    // max tension
        /// <summary>
        /// GameMode values that GetCtx accepts; in any other mode the frame changes nothing.
        /// </summary>
        const int MODE_CPU_VS = 1;   // arcade
        const int MODE_TRAINING = 2; // training

        static unsafe Shared* S;
        /// <summary>
        /// Per-option state from the previous pass, sized by Opt.Count and cleared in Init. The
        /// Ichigeki step reads it to write its flag once after being switched off and to warn only
        /// on the pass where it is switched on.
        /// </summary>
        static bool[] was = new bool[Opt.Count];
        static int lastFrame = -1;
        /// <summary>
        /// Starting at -10 keeps Tick's 0.25-second staleness check true until the first Update
        /// stamps a real time.
        /// </summary>
        static float lastFrameTime = -10f;
        /// <summary>
        /// Highest fgTime seen this round, or -1 when unset; the infinite-time step holds the clock
        /// at this value.
        /// </summary>
        static int timeMax = -1;
        static float nextErr;
        static GameObject runnerGo;
        // vSyncCount/targetFrameRate we touch for option 22 (time scale).
        // int.MinValue = not saved; while on, we re-apply every frame.
        static int origFps = int.MinValue;
        static int origVsync = -1;
        // Achievement.steam_mngr: we save the reference, null the field, and restore it later.
        static object savedSteam;
        static bool achBlocked;


        /// <summary>
        /// Each field and side gets its own Forcer because a Forcer tracks a single target object
        /// and one saved original.
        /// </summary>
        static readonly Forcer myDef = new Forcer("DeffencePoint", true); // uint defense
        static readonly Forcer myAtk = new Forcer("AttackPoint", true);   // uint offense
        // walk speed
        static readonly Forcer myWalkF = new Forcer("WalkFrontSpeed", false);
        static readonly Forcer myWalkR = new Forcer("WalkRearSpeed", false);
        static readonly Forcer foeDef = new Forcer("DeffencePoint", true);
        static readonly Forcer foeDizzy = new Forcer("PiyoEnduro", true);

        static readonly string[] Names =
        {
            "POTEMKIN","ZATO","SOL","KY","CHIPP","MAY","AXL","MILLIA","KLIFF","DR. BALDHEAD","TESTAMENT","JUSTICE","BAIKEN"
        };

        // per-frame context. GG.GAME_INFO.Chara holds IsCpu per slot; the slot where
        // IsCpu is false is mine, with PlayerState.ManOrCPU as backup.
        struct Ctx
        {
            /// <summary>
            /// GetCtx builds this fresh each frame; me and foe are slot indices 0 or 1 and always
            /// differ.
            /// </summary>
            public Type global;
            public object gameInfo;
            public object gauge2;   // GG.GameGauge2
            public object[] States; // PlayerManager.state[0..1]
            public int mode, me, foe;
        }

        static unsafe bool Es { get { return S->lang == 0; } }

        /// <summary>
        /// Copies at most cap - 1 chars and always writes a terminator, so cap must be at least 1.
        /// Example: cap 5 with "ABCDEF" writes ABCD and then '\0' at index 4; a null string writes
        /// only the terminator.
        /// </summary>
        static unsafe void Put(char* dst, int cap, string s)
        {
            if (s == null) s = "";
            int n = Math.Min(s.Length, cap - 1);
            for (int i = 0; i < n; i++) dst[i] = s[i];
            dst[n] = '\0';
        }

        // ---------------------------- setup ----------------------------

        public static unsafe int Init(IntPtr shared, IntPtr esp, int espCapacity)
        {
            // The pointer is kept for every later Frame and Tick, so the memory must stay valid
            // for as long as those can run.
            S = (Shared*)shared;
            for (int i = 0; i < was.Length; i++) was[i] = false;
            S->alive = 1;
            S->solo = 1;

            // hideFlags on the runner so Unity doesn't show or save it
            try
            {
                // This object is what makes Unity call Frame; if creating it fails, only Tick can
                // drive the work.
                runnerGo = new GameObject("talrotec_runner");
                runnerGo.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(runnerGo);
                runnerGo.AddComponent<Runner>();
            }
            catch (Exception e) { runnerGo = null; Err("Runner", e); }
            return 0x47474331; // "GGC1"
        }

        // -------------------------- per frame ---------------------------

        static bool GetCtx(out Ctx c)
        {
            // Returns false, and the frame changes nothing, when a global is null, the mode is not
            // accepted, the state array is short or holds a null slot, or the human side can't be
            // told. Reflection failures throw instead.
            c = new Ctx();
            c.global = ReflectionAccess.FindGameType("GG.Global");
            c.gameInfo = ReflectionAccess.SGet(c.global, "<gameInfo>k__BackingField");
            var pm = ReflectionAccess.SGet(c.global, "<player>k__BackingField");
            if (c.gameInfo == null || pm == null) return false; // title screen / loading

            c.mode = Convert.ToInt32(ReflectionAccess.Get(c.gameInfo, "GameMode"));
            if (c.mode != MODE_CPU_VS && c.mode != MODE_TRAINING) return false; // replay etc.

            var arr = ReflectionAccess.Get(pm, "state") as Array; // PlayerManager.state[2] = PlayerState[2]
            if (arr == null || arr.Length < 2) return false;
            c.States = new object[] { arr.GetValue(0), arr.GetValue(1) };
            if (c.States[0] == null || c.States[1] == null) return false;
            c.gauge2 = ReflectionAccess.SGet(c.global, "<gauge2>k__BackingField");

            // Arcade/EX Arcade: 1 human + 1 CPU. Whichever isn't CPU is the human;
            // we assume "me" is the side with IsCpu==false.
            if (c.mode == MODE_TRAINING) { c.me = 0; c.foe = 1; return true; }
            // In arcade exactly one slot must be CPU. Example: IsCpu false on slot 0 and true on
            // slot 1 gives human 0 and cpuCount 1, so me is 0 and foe is 1. Two humans or two CPUs
            // return false.
            int human = -1, cpuCount = 0;
            var charas = ReflectionAccess.Get(c.gameInfo, "Chara") as Array;
            for (int i = 0; i < 2; i++)
            {
                // data[i].IsCpu if charas exist; if not, fallback to PlayerState.ManOrCPU (CPU==1)
                bool isCpu = (charas != null && charas.Length > i && charas.GetValue(i) != null)
                    ? (bool)ReflectionAccess.Get(charas.GetValue(i), "IsCpu")
                    : ReflectionAccess.GetI(c.States[i], "ManOrCPU") == 1;
                if (isCpu) cpuCount++; else human = i;
            }
            if (cpuCount != 1 || human < 0) return false;
            c.me = human;
            c.foe = 1 - human;
            return true;
        }

        static int Hp(Ctx c, int side)         { return ReflectionAccess.GetI(c.States[side], "Hp"); }
        /// <summary>
        /// Moves the life gauge through GameGauge2 first, then sets PlayerState.Hp
        /// directly if it still differs.
        /// </summary>
        static void SetHp(Ctx c, int side, int value)
        {
            // Clamped to 0..HP_MAX, so a request of 250 becomes 188.
            if (value < 0) value = 0;
            if (value > HP_MAX) value = HP_MAX;
            int prev = Hp(c, side);
            // An unchanged value returns early, so no zero-width gauge call is made.
            if (prev == value) return;

            if (c.gauge2 != null)
            {
                // The gauge receives the signed difference: going from 50 to 188 passes +138, and
                // going from 188 to 1 passes -187.
                try { ReflectionAccess.Call(c.gauge2, "ChangeGaugeWidth2", side, value - prev); }
                catch { /* plain HP still follows */ }
            }
            // Hp is read again after the gauge call, and the field is written directly only if the
            // call did not already move it.
            if (Hp(c, side) != value) ReflectionAccess.Set(c.States[side], "Hp", value);
        }

        public static unsafe void Frame(bool late)
        {
            if (S == null) return;
            // Only the Update call stamps the time that Tick compares against.
            if (!late) { lastFrame = Time.frameCount; lastFrameTime = Time.realtimeSinceStartup; }
            Apply(late);
        }

        /// <summary>Heartbeat from the overlay: detects whether the late hook is still alive.</summary>
        public static unsafe void Tick()
        {
            if (S == null) return;
            // Counts calls in the shared block. When more than 0.25 seconds of real time pass
            // without an Update, this call runs the non-late pass itself.
            S->alive++;
            // apply only if Unity has not driven Frame() recently.
            if (Time.realtimeSinceStartup - lastFrameTime > 0.25f) Apply(false);
        }

        /// <summary>what to restore every frame once we know who is who</summary>
        static void Every(Ctx c)
        {
            object my = c.States[c.me];
            object foe = c.States[c.foe];

            // Fighter steps and clock steps have separate try blocks, so an error in one still
            // lets the other run.
            try
            {
                // Writes only below max, so a full gauge triggers no gauge call.
                if (On(Opt.God) && Hp(c, c.me) < HP_MAX) SetHp(c, c.me, HP_MAX);
                if (On(Opt.MaxChaos)) ReflectionAccess.Set(my, "Chaos", CHAOS_MAX);
                // The counter is zeroed only while IsPiyo is 0, so a dizzy state already under way
                // keeps its counter.
                if (On(Opt.NoDizzy) && ReflectionAccess.GetI(my, "IsPiyo") == 0) ReflectionAccess.Set(my, "PiyoCnt", 0);

                if (On(Opt.FoeNoChaos)) ReflectionAccess.Set(foe, "Chaos", 0);
                // Arcade only; the foe is set to 1, not 0.
                if (On(Opt.FoeKO) && c.mode == MODE_CPU_VS && Hp(c, c.foe) > 1) SetHp(c, c.foe, 1);
            }
            catch (Exception e) { Err("Luchadores", e); }

            try
            {
                // The first reading, or any higher one such as a new round's full clock, becomes
                // timeMax, and any lower reading is raised back to it. Example: a reading of 99
                // sets timeMax to 99, and a later 98 is rewritten to 99.
                if (On(Opt.InfTime) && c.gauge2 != null && c.mode == MODE_CPU_VS)
                {
                    int t = ReflectionAccess.GetI(c.gauge2, "fgTime");
                    if (timeMax < 0 || t > timeMax) timeMax = t;
                    else if (t < timeMax) ReflectionAccess.Set(c.gauge2, "fgTime", timeMax);
                }
                else timeMax = -1; // next round recalibrates
            }
            catch (Exception e) { Err("Reloj", e); }
        }

        /// <summary>
        /// One-shot actions that run on the pass where Pressed reports the option's button.
        /// </summary>
        static void Buttons(Ctx c)
        {
            if (Pressed(Opt.Refill))
                // refill HP and tension
                Safe("Vida", () => {
                    SetHp(c, c.me, HP_MAX);
                    ReflectionAccess.Set(c.States[c.me], "Chaos", CHAOS_MAX);
                    Msg("Vida y tension al maximo", "Health and tension maxed");
                });
            if (Pressed(Opt.Foe1Hp))
                // KO the foe
                Safe("Enemigo", () => {
                    if (c.mode != MODE_CPU_VS) { Msg("Solo en arcade (en entrenamiento el muneco no cae)", "Arcade only (the training dummy can't be KO'd)"); return; }
                    SetHp(c, c.foe, 1);
                    Msg("Enemigo a 1 de vida: el siguiente golpe lo tumba", "Enemy at 1 HP: the next hit knocks them out");
                });
        }

        /// <summary>
        /// Each step carries its own tag, so one failing lookup is reported without stopping the
        /// remaining steps.
        /// </summary>
        static void Safe(string tag, Action a) { try { a(); } catch (Exception e) { Err(tag, e); } }

        static void Values(Ctx c)
        {
            object my = c.States[c.me];
            object foe = c.States[c.foe];

            // Defence is forced to a fixed 31 whatever the original was.
            Safe("Defensa", () => { if (On(Opt.LowDamage)) myDef.Apply(my, _ => 31); else myDef.Restore(); });
            // Adds (m - 1) * (o + 32) to the original. Example: o 100 and m 1.5 give 100 + 66 =
            // 166. m 1 leaves the value unchanged; m below 1 lowers it, and Forcer clamps the
            // result at 0.
            Safe("Ataque", () => { if (On(Opt.DmgMult)) { float m = Val(Opt.DmgMult); myAtk.Apply(my, o => o + (long)((m - 1) * (o + 32))); } else myAtk.Restore(); });
            Safe("Velocidad", () => {
                if (On(Opt.WalkSpeed))
                {
                    float m = Val(Opt.WalkSpeed);
                    // Both speeds scale from their saved originals, and the long cast truncates,
                    // so 7 * 1.5 writes 10.
                    myWalkF.Apply(my, o => (long)(o * m));
                    myWalkR.Apply(my, o => (long)(o * m));
                }
                else { myWalkF.Restore(); myWalkR.Restore(); }
            });

            Safe("Enemigo", () => {
                if (On(Opt.FoeNoDef)) foeDef.Apply(foe, _ => 0); else foeDef.Restore();
                if (On(Opt.FoeDizzy)) foeDizzy.Apply(foe, _ => 0); else foeDizzy.Restore();
            });

            Safe("Asaltos", () => {
                // Raises my win count to one below the stage win point. Example: GetStageWinPoint
                // 2 gives needed 1, so Wins 0 becomes 1; a needed value of 0 or less writes
                // nothing.
                if (!On(Opt.OneRound) || c.mode != MODE_CPU_VS) return;
                var referee = ReflectionAccess.SGet(c.global, "<referee>k__BackingField");
                if (referee == null) return;
                int needed = Convert.ToInt32(ReflectionAccess.Call(referee, "GetStageWinPoint")) - 1;
                if (needed > 0 && ReflectionAccess.GetI(my, "Wins") < needed) ReflectionAccess.Set(my, "Wins", needed);
            });
            // Opt.Ichigeki: sets isForceIchigekiSuccess on the first key handler, resets it
            // once unchecked, and warns if attempted from the 2P side.
            Safe("Golpe letal", () => {
                // The flag is true only on the 1P side.
                bool wantIch = On(Opt.Ichigeki) && c.me == 0;
                // Returns when the option was off on both this pass and the last, so once it is
                // switched off the flag is written false a single time.
                if (!On(Opt.Ichigeki) && !was[Opt.Ichigeki]) return;
                var key = ReflectionAccess.SGet(c.global, "<key>k__BackingField");
                var gKey = key != null ? ReflectionAccess.Get(key, "<gKey>k__BackingField") as Array : null;
                if (gKey != null && gKey.Length > 0 && gKey.GetValue(0) != null)
                    ReflectionAccess.Set(gKey.GetValue(0), "isForceIchigekiSuccess", wantIch);
                // Warns only on the pass where the option turns on, not every frame.
                if (On(Opt.Ichigeki) && c.me != 0 && !was[Opt.Ichigeki])
                    Msg("El golpe letal forzado solo funciona jugando en el lado 1P", "Forced instant kill only works playing on the 1P side");
            });
            Safe("Velocidad del juego", () => {
                if (On(Opt.GameSpeed))
                {
                    // Saves the original frame settings once, on the first pass with the option
                    // on; origFps also serves as the saved marker.
                    if (origFps == int.MinValue) { origFps = Application.targetFrameRate; origVsync = QualitySettings.vSyncCount; }
                    // Example: a value of 1.5 gives 90 fps, while 0.1 would give 6 and is clamped
                    // to 15.
                    int fps = Mathf.Clamp(Mathf.RoundToInt(60 * Val(Opt.GameSpeed)), 15, 240);
                    // needs vSync off so the rate setting actually applies
                    if (QualitySettings.vSyncCount != 0) QualitySettings.vSyncCount = 0;
                    // Written only when different, so the setting is not changed every frame.
                    if (Application.targetFrameRate != fps) Application.targetFrameRate = fps;
                }
                else RestoreSpeed();
            });
        }

        /// <summary>
        /// Does nothing unless settings were saved, then clears the marker so the next enable saves
        /// fresh values.
        /// </summary>
        static void RestoreSpeed()
        {
            if (origFps == int.MinValue) return;
            try { QualitySettings.vSyncCount = origVsync; Application.targetFrameRate = origFps; }
            catch { }
            origFps = int.MinValue;
        }

        /// <summary>
        /// Swaps the static steam_mngr reference for null and keeps the old one in savedSteam.
        /// achBlocked stops a second call from overwriting the saved reference with the null.
        /// </summary>
        static void BlockAchievements()
        {
            if (achBlocked) return;
            try
            {
                var mt = ReflectionAccess.FindGameType("Achievement");
                savedSteam = ReflectionAccess.SGet(mt, "steam_mngr");
                ReflectionAccess.SSet(mt, "steam_mngr", null);
                achBlocked = true;
                Msg("Logros en pausa mientras el trainer este cargado", "Achievements paused while the trainer is loaded");
            }
            catch (Exception e) { Err("Logros", e); }
        }

        /// <summary>
        /// Puts the saved reference back; a failed write is ignored, and the flag and saved copy
        /// are cleared either way.
        /// </summary>
        static void RestoreAchievements()
        {
            if (!achBlocked) return;
            try { ReflectionAccess.SSet(ReflectionAccess.FindGameType("Achievement"), "steam_mngr", savedSteam); }
            catch { }
            achBlocked = false;
            savedSteam = null;
        }
    }
}
