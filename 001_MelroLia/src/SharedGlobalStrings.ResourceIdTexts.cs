/*
 * Gives callers in the assembly one parameterless static method for each of a fixed set of
 * resource strings, and each method stands for one integer that appears both in its name and in
 * its body. Every method takes the same path.
 * dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd turns the integer into a lookup
 * name. GetString, called on the object returned by dje_zNC8FXDPG8SMQFDZ_ejd(), then resolves that
 * name together with dje_zVXSZNXNT7YBFN3A_ejd. Nothing is stored between calls, so the three
 * shared members are consulted afresh each time, and the methods need no particular call order
 * among themselves.
 */
using System.Resources;
namespace MelroLia
{
    public partial class SharedGlobalStrings
    {
        /// <summary>
        /// The integer in each method name and the literal handed to dje_zUDCQ73NU_ejd must stay
        /// identical; here both are 1760401170. Changing only one of them makes the method quietly
        /// serve a different entry while its name still points callers at the old number.
        /// </summary>
        internal static string Resource1760401170()
        {
            // C# evaluates the receiver dje_zNC8FXDPG8SMQFDZ_ejd() first, then the key from
            // dje_zUDCQ73NU_ejd, then dje_zVXSZNXNT7YBFN3A_ejd, left to right. There is no
            // try/catch, so an exception thrown by any of the three, or by GetString itself,
            // reaches the caller of Resource1760401170 unchanged.
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401170),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        /// <summary>
        /// The first group climbs from 1760401170 to 1760401406 in uneven steps, such as 1760401196
        /// - 1760401170 = 26 here. Each accessor stands alone, so its position in the file plays no
        /// part in which string it returns.
        /// </summary>
        internal static string Resource1760401196()
        {
            // The lookup is a single expression with no locals, so there is no intermediate value
            // to inspect while debugging. To see the computed key, evaluate
            // dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401196) on its
            // own.
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401196),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401217()
        {
            // The accessor takes no arguments, so the only inputs that can vary between calls are
            // what dje_zNC8FXDPG8SMQFDZ_ejd() and dje_zVXSZNXNT7YBFN3A_ejd hold at that moment.
            // Two calls to Resource1760401217 can return different text if either has changed in
            // between.
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401217),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401242()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401242),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401261()
        {
            // Whatever GetString yields for 1760401261 is returned as is, with no default
            // substituted. Callers that format, trim or measure the text must handle any null or
            // empty result themselves.
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401261),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401278()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401278),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401307()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401307),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401323()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401323),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401333()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401333),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401370()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401370),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401392()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401392),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        /// <summary>
        /// 1760401406 is the largest key in the file. Like every literal here, it is below
        /// int.MaxValue (2147483647), in this case by 387082241, so each key is an ordinary int
        /// literal.
        /// </summary>
        internal static string Resource1760401406()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401406),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        /// <summary>
        /// Numbering restarts lower here. This group runs from 1760400907 to 1760401128, entirely
        /// below the 1760401170 that opens the group above, so the two ranges do not overlap.
        /// </summary>
        internal static string Resource1760400907()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760400907),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760400922()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760400922),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760400951()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760400951),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760400961()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760400961),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760400984()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760400984),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        /// <summary>
        /// 1760401003 follows 1760400984, a step of 19. An accessor for a number between them would
        /// only need to go here to keep this group ascending; the code itself does not depend on
        /// that order.
        /// </summary>
        internal static string Resource1760401003()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401003),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401027()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401027),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401054()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401054),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401067()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401067),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401082()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401082),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401092()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401092),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760401113()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401113),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        /// <summary>
        /// 1760401128 closes the second group; the next accessor drops by 3555 to 1760397573.
        /// </summary>
        internal static string Resource1760401128()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760401128),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        /// <summary>
        /// The third group has eleven accessors, rising from 1760397573 to 1760397815.
        /// </summary>
        internal static string Resource1760397573()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397573),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397587()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397587),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397596()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397596),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397620()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397620),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397652()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397652),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397677()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397677),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397704()
        {
            // Each body repeats the same expression instead of calling a shared helper. Any change
            // to the lookup path, such as a different second argument, must be applied to every
            // method in the file to keep them consistent.
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397704),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397730()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397730),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397750()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397750),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397778()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397778),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397815()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397815),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        /// <summary>
        /// The fourth group, 1760397325 to 1760397563, holds the smallest key in the file,
        /// 1760397325. Its top, 1760397563, stays 10 below the 1760397573 that opens the third
        /// group.
        /// </summary>
        internal static string Resource1760397325()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397325),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397337()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397337),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397354()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397354),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397360()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397360),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397374()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397374),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397380()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397380),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        /// <summary>
        /// From 1760397360 to 1760397434 the keys step alternately by 14 and 6 (360, 374, 380, 394,
        /// 400, and so on). This is only a numeric pattern, and this method's body is shaped
        /// exactly like every other.
        /// </summary>
        internal static string Resource1760397394()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397394),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397400()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397400),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397414()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397414),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397420()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397420),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397434()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397434),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397460()
        {
            // dje_zVXSZNXNT7YBFN3A_ejd is the second GetString argument in every method. Changing
            // it before a call therefore affects the result of all accessors at once, not just
            // one.
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397460),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397486()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397486),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397503()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397503),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397509()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397509),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397523()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397523),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397529()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397529),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397543()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397543),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397549()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397549),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397563()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397563),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        /// <summary>
        /// The fifth group has thirteen accessors, rising from 1760398081 to 1760398332, and it
        /// starts 518 above the fourth group's top of 1760397563.
        /// </summary>
        internal static string Resource1760398081()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398081),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760398095()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398095),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760398101()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398101),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760398112()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398112),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760398149()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398149),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760398182()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398182),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        /// <summary>
        /// Check all ten digits when searching or adding. 1760398196 here and 1760401196 in the
        /// first group share their last four digits, while no two methods in the file share a full
        /// number.
        /// </summary>
        internal static string Resource1760398196()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398196),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760398226()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398226),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760398250()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398250),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760398260()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398260),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760398273()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398273),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760398288()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398288),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760398332()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398332),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        /// <summary>
        /// The sixth group, 1760397846 to 1760398040, fills the span between the third group's top
        /// (1760397815) and the fifth group's start (1760398081). As a result, no two groups'
        /// ranges overlap anywhere between 1760397325 and 1760401406.
        /// </summary>
        internal static string Resource1760397846()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397846),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397885()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397885),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397925()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397925),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760397966()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397966),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760398006()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398006),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        internal static string Resource1760398040()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398040),dje_zVXSZNXNT7YBFN3A_ejd);
        }
        /// <summary>
        /// The last accessor, 1760398594, stands alone above the fifth group's top of 1760398332
        /// and below the second group's start of 1760400907. A new accessor added after it needs
        /// the same one-line body, with its own number written in both places.
        /// </summary>
        internal static string Resource1760398594()
        {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760398594),dje_zVXSZNXNT7YBFN3A_ejd);
        }
    }
}
