namespace MelroLia {
    public partial class SharedGlobalStrings {
        
        internal static string Part2String01() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760305397), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String02() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760305943), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String03() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760305971), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String04() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760305977), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String05() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760305992), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String06() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306014), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String07() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306032), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String08() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306048), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String09() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306061), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String10() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306084), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String11() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306110), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String12() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306125), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String13() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306141), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String14() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306159), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String15() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760305669), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String16() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760305681), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String17() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760305695), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String18() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760305705), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String19() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760305732), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String20() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760305765), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String21() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760305797), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String22() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760305838), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String23() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760305875), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String24() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306433), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String25() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306478), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String26() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306490), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String27() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306506), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String28() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306518), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String29() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306544), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String30() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306563), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String31() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306580), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String32() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306594), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String33() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306604), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String34() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306625), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String35() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306658), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String36() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306676), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String37() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306195), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String38() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306209), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String39() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306231), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String40() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306245), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String41() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306283), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String42() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306297), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String43() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306317), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String44() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306341), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String45() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306370), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String46() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306397), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String47() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306948), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String48() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306981), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String49() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760307015), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String50() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760307042), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String51() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760307052), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String52() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760307069), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String53() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760307090), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String54() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760307110), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String55() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760307130), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String56() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760307140), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String57() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760307174), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String58() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760307188), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String59() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306690), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String60() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306696), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String61() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306725), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String62() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306755), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String63() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306770), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String64() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306790), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String65() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306812), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String66() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306834), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String67() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306840), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String68() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306863), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String69() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306882), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String70() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306907), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String71() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306921), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String72() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760306937), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String73() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319757), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String74() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319778), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Part2String75() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760319784), dje_zVXSZNXNT7YBFN3A_ejd);
        }
    }
}
