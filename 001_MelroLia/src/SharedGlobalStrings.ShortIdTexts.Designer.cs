namespace MelroLia {
    public partial class SharedGlobalStrings {
        
        internal static string Text328164() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328164), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text327686() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327686), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text327713() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327713), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text327726() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327726), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text327747() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327747), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text327766() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327766), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text327787() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327787), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text327808() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327808), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text327828() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327828), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text327864() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327864), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text327881() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327881), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text327918() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327918), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text327929() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760327929), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328464() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328464), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328496() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328496), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328523() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328523), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328547() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328547), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328556() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328556), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328582() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328582), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328607() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328607), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328621() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328621), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328636() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328636), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328658() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328658), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328680() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328680), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328198() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328198), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328221() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328221), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328239() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328239), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328297() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328297), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328330() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328330), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328336() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328336), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328356() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328356), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328368() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328368), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328402() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328402), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328412() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328412), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328436() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328436), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328962() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328962), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328980() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328980), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328994() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328994), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329006() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329006), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329027() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329027), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329038() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329038), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329065() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329065), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329085() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329085), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329106() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329106), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329123() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329123), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text311688() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760311688), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329129() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329129), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329150() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329150), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329160() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329160), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329192() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329192), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328721() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328721), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328759() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328759), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328768() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328768), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328806() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328806), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328826() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328826), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328833() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328833), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328877() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328877), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328903() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328903), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328917() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328917), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text328955() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760328955), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329482() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329482), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329498() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329498), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329513() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329513), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329548() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329548), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329568() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329568), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329590() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329590), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329611() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329611), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329625() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329625), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329641() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329641), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329655() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329655), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329660() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329660), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329682() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329682), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329689() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329689), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Text329708() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760329708), dje_zVXSZNXNT7YBFN3A_ejd);
        }
    }
}
