/*
 * Holds 77 internal static accessors on SharedGlobalStrings, each returning one text chosen by an
 * integer id. Each accessor passes its id, which is the same number that appears in its name, to
 * dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd to get a lookup key. It then calls
 * GetString on the object returned by dje_zNC8FXDPG8SMQFDZ_ejd(), passing that key and the current
 * value of dje_zVXSZNXNT7YBFN3A_ejd. The accessors keep no state of their own and none calls
 * another, so they can be called in any order. Their only shared inputs are those two members and
 * that field, and all three are read again on every call.
 */
namespace MelroLia {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class SharedGlobalStrings {

        /// <summary>
        /// Text1760329219 passes 1760329219, the number in its own name, to dje_zUDCQ73NU_ejd, and
        /// every accessor here keeps that match. A new accessor should copy this pattern with both
        /// numbers equal, or its name will point at a different text than the one it returns.
        /// </summary>
        internal static string Text1760329219() {
            // C# evaluates the receiver before the arguments, and the arguments left to right. So
            // dje_zNC8FXDPG8SMQFDZ_ejd() runs first, dje_zUDCQ73NU_ejd(1760329219) runs second,
            // dje_zVXSZNXNT7YBFN3A_ejd is read third, and GetString runs last with those results.
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329219), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760329231() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329231), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760329262() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329262), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// The key is built at run time from an int, not written as a string literal. Renaming this
        /// method therefore does not change which text it returns; only changing the argument
        /// 1760329294 does.
        /// </summary>
        internal static string Text1760329294() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329294), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760329306() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329306), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// No exception is caught here. Anything thrown by dje_zNC8FXDPG8SMQFDZ_ejd,
        /// dje_zUDCQ73NU_ejd or GetString reaches the caller of Text1760329321 unchanged.
        /// </summary>
        internal static string Text1760329321() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329321), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760329352() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329352), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760329377() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329377), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760329407() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329407), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// The GetString result is returned as it comes, with no trimming, formatting or
        /// substitution for null. Callers see exactly what the lookup produced.
        /// </summary>
        internal static string Text1760329421() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329421), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760329453() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329453), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760329468() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329468), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// The ids are not in numeric order: 1760329468 just above is followed here by 1760325906.
        /// Find an accessor by searching for its name, not by its position among the others.
        /// </summary>
        internal static string Text1760325906() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325906), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325912() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325912), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325933() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325933), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325947() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325947), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325962() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325962), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325990() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325990), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// Another place where the order breaks: 1760330079 sits between 1760325990 and 1760326000
        /// in the file. Inserting new accessors needs no sorting, because no code depends on where
        /// a method sits.
        /// </summary>
        internal static string Text1760330079() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760330079), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// dje_zVXSZNXNT7YBFN3A_ejd is read on each call rather than captured once. If that field
        /// is reassigned, the next call to this or any other accessor passes the new value to
        /// GetString.
        /// </summary>
        internal static string Text1760326000() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326000), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326012() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326012), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326047() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326047), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326078() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326078), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326109() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326109), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326128() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326128), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325638() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325638), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325647() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325647), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325653() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325653), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325672() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325672), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325686() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325686), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// 1760345481 lies well away from the ids around it, yet it goes through exactly the same
        /// lookup. Nothing in these methods checks an id against a range, so any int is accepted
        /// and passed straight to dje_zUDCQ73NU_ejd.
        /// </summary>
        internal static string Text1760345481() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760345481), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325692() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325692), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325719() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325719), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325744() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325744), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325775() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325775), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// The object returned by dje_zNC8FXDPG8SMQFDZ_ejd() is used at once, with no null check.
        /// If it were null, this line would throw NullReferenceException before GetString could
        /// run.
        /// </summary>
        internal static string Text1760325788() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325788), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325810() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325810), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325834() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325834), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325850() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325850), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760325880() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760325880), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// Being static, these accessors need no SharedGlobalStrings instance. Being internal, they
        /// can be called only from code in the same assembly, unless the assembly grants access to
        /// others.
        /// </summary>
        internal static string Text1760326419() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326419), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326433() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326433), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326455() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326455), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326475() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326475), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326491() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326491), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326518() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326518), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326542() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326542), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326558() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326558), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// These methods hold no fields or locals of their own, so calling one has no effect on any
        /// other. Any caching or shared state that affects the returned texts can only come from
        /// the three members they use.
        /// </summary>
        internal static string Text1760326572() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326572), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326595() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326595), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326615() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326615), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326627() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326627), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326646() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326646), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// Worked trace for Text1760326154: dje_zUDCQ73NU_ejd(1760326154) yields a key k. The
        /// method then returns dje_zNC8FXDPG8SMQFDZ_ejd().GetString(k, dje_zVXSZNXNT7YBFN3A_ejd),
        /// with k and the field's value at that moment.
        /// </summary>
        internal static string Text1760326154() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326154), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326163() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326163), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326169() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326169), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326184() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326184), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326204() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326204), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326230() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326230), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326252() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326252), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326279() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326279), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326291() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326291), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326307() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326307), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// Nothing is memoised here: every call to Text1760326340 runs dje_zNC8FXDPG8SMQFDZ_ejd()
        /// and dje_zUDCQ73NU_ejd again. Code that needs the same text many times in a loop can hold
        /// the result in a local.
        /// </summary>
        internal static string Text1760326340() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326340), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326361() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326361), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326374() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326374), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326389() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326389), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// The id is the only input that differs between accessors. If two accessors passed the
        /// same id, they would return the same text whenever dje_zVXSZNXNT7YBFN3A_ejd held the same
        /// value.
        /// </summary>
        internal static string Text1760326922() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326922), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326928() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326928), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326941() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326941), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326958() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326958), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760326975() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760326975), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// Changing the return type or the arguments of one accessor breaks the uniform pattern the
        /// others share. Each method is a single expression, so changing what it returns means
        /// changing only this line.
        /// </summary>
        internal static string Text1760327014() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327014), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760327027() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327027), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760327056() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327056), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string Text1760327082() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327082), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        /// <summary>
        /// Last accessor in the class. It follows the same pattern: 1760327100 appears in both the
        /// name and the argument, and the result is whatever GetString returns for that key and the
        /// current value of dje_zVXSZNXNT7YBFN3A_ejd.
        /// </summary>
        internal static string Text1760327100() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327100), dje_zVXSZNXNT7YBFN3A_ejd);
        }
    }
}
