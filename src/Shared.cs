using System.Runtime.InteropServices;

// Estado compartido overlay <-> ggcore <-> console.exe. Estructura acotada:
// nunca puntero a dentro del objeto C# del juego (el colector de basura lo
// movería), solo copias de valores planos.
namespace Trainer
{
    /// <summary>
    /// Sequential with Pack 4 fixes the field offsets. Every process mapping this memory must agree
    /// on order and sizes, so reordering or resizing fields breaks them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public unsafe struct Shared
    {
        public int magic;
        public int version;
        public int lang;    // 0 ES, 1 EN (copia del idioma del menú)
        public int alive;   // heartbeat del runner

        // --- comandos: escritos por el menú ---
        public fixed int OnFlags[Opt.Count];
        public fixed float val[Opt.Count];
        public fixed int press[Opt.Count];   // pulsaciones de botón

        // --- estado ---
        public int inGame;
        public int solo;
        public int paused;
        public int mode;
        public int myHp, foeHp, myChaos;
        public int espCount;
        public float timer;
        public float reserved2;

        // --- avisos ES/EN y errores ---
        public int msgSeq;
        public int errSeq;
        public fixed char msg[160];
        public fixed char err[300];

        public fixed char area[64];
    }
}
