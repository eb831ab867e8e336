namespace MelroLia
{
    public partial class SharedGlobalStrings
    {
        
        internal static string dje_zXWDK7EZ6XH2QHKWRE8U7G8HKMGUUA85F66FNFKLDHWFSEHFVQPFWC_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("+IXqeemXey+LeeeflXe/gJXerX/fguersXe/nXegkXejtJCQkdGFibGVuYW1lJCQgZXIgaWtrZSBpbXBsZW1l" +
                    "bnRlcmV0IA==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zJYM36FMBKTXRZFBCN3Z72URVVRH38MMBUQ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("+KCqeemWheebhV2RhOmFrSBsaW5qZW4gc2thbCBpbmRlaG9sZGUgbWluaW11bSA1IGZlbHRlci4gSHZpcyBkZXIgZXI" +
                    "gYnJ1Z3QgcmFjYWkvdGVdRuKAiyAOqqqqqqqqqqqqqqqqqqqqqqIFxyAOqqqqqqqqqqqqqqqqqqqqqqIFyaSkKHNlcGFyYXRvcnRlZ24gc29tIGYuc" +
                    "mEuemE0Wl1WQ51kPodOD1K4W2tVQ51rqFK6W6ZOJSiBlKTlKSAze2FhPEgda3VuIGRldGUgZW4gcmVndOKAiyAOqqqqqqqqqqqqqqqqqqqqqqIFyaAsIGVy" +
                    "IGlra2UgcmVndOKAiyAOqqqqqqqqqqqqqqqqqqqqqqIFyaC5qjobdsCN/5ZURl1XXjCGlmuMEJCRhW6prHPlkSkgt/N8c2V0IyhjaSN2JGFsdWUgdiYgIOK" +
                    "Ai1PlkD6StWToIOb0WFbdmFsDn5Zk6hlj/+WpQ==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zACT3QRQG49CGYFA_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("4KOzzoVtM4Bqc3luY2VkaXQgV/xuBsmXUBUNZGVsZWV0ZSBwb3N0OoZBXX1twYAhkaiov4/NdG5pbmc=", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_qGK8FD2823SAVYYXXBJRPHBTT669XRYY6WARMFALYEK289Z73EN5A_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("5IOzzoVtM4Bqc3luY2VkaXQgV/xuBsmXUEGMsDpkZWxldGUgZmllbGQ6hkFdfW3BgCGRqKi/j810bmluZw==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_qJ38M27SBL9A7CXWXLRQU3X5Q7FXG9VECVWTHMRDBNBXYZNLRY9EA_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("2gIKIC8vIFNhdmUgbWV0aG9kIGZvciB6aXAgZmlsZSByZXF1ZXN0IGRhdGEgKG5ldyBleGNlcHRpb24gaGFuZGxl" +
                    "ciBlbmFibGVkKQoJD6pUaGUgcHJvamVjdCDEIHt0kXktimFzc2VtYmxpZXMgcmVmZXJlbmNlbmNlZCwgcGxlYXNlIHckcGxhY2Uga9tleCB3aXRoIHByb2plY3Qg" +
                    "55hnwJWYVWnCZnJvbSBuc9Rhbm5GVpvUlo1EZbQf", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_q3V2QWJ4FEJFSHL6QN9R6PKHZQ6CETJPGWWLDEHVRRHRE69EUKRNA_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("IHwjZWdldCBmZWx0ZXIjfA==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_qKEQ6ZJEM4UTPU37TS3AMRN3EVUNWJ57HBKB8TTRFD5LFZWABEQ53D52GUQZRTHRAS2NJ5S47D9QT4_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("CQn3OxN8ZsBaqEj4Pqo7yZDNDSAgICBUcmFuc2FjdGlvbk9wdGlvbnMgb3B0aW9ucyA9IG5ldyBUcmFuc2FjdGlvbk9w" +
                    "dGlvbnMgewogICAgICAgICAgICBJc29sYXRpb25MZXZlbCA9IFN5c3RlbS5UcmFuc2FjdGlvbnMuSXNvbGF0aW9uTGV2ZWwuUmVhZENvbW1pdHRlZCwKICAgICAgICAg" +
                    "ICAgVGltZW91dCA9IG5ldyBUcmFuc2FjdGlvbk1hbmFnZXIoKS5EZWZhdWx0VGltZW91dAogICAgICAgIH....IlCXQBg3wgRTY29wZSB0cmFuc2FjdGlvbiA9IE5l" +
                    "dyBUcmFuc2FjdGlvblNjb3BlKFRyYW5zYWN0aW9uU2NvcGVPcHRpb24uUmVxdWlyZWQsIG9wdGlvbnMpOw==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_qBCVDH55845SSC8F24HFZDKCSKGSRFSKKUYSLXUNYCT22W5M79WAQ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("P/Ctl2LRgjpwaHJhc2UgaWQ9IjM4NzlkZmYxIj5TvYzviC4uogcgRT9gDmY8L3BocmFzZT4=", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zFTFHJS23RAQDUXTMPZQAZWZTMC6A_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("H+CsiFLhbi0JY3OKaHZhbHVlpiAOWoNAW01Vjg2gD90Bw2Zmb2XCBuGCCm9OsmUsIIjBzolwDJTewiFiOg==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_qPHD8TXL979TQQVDY8F9LNMKDTBBRZ4K9FHSLXW5MSTMRMZAS9YBA_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("IBEgZWlkPSIzYjRkODFmNSLBv4MgaJUgj5heVyo3CQ==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zVF48GY967L326DZWS3ZBPGCXDCW5V277H646KYRZLLZA4G2_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("CTLKi7CGD1+eJmVudHJ5IG5hbWU9IkFzc2V0Ml9leGUlNRs9IlVJTlQlZhUfLi5nQEcvrmRvbWFpbj0iZGV2aWNlJeAdYQEnJJMgZh7bEj8r", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_qV8L54TSJP2U3NTXQWBQ7R52C9THA66CND2G36XXRQL8LKMVNVXN4WTT758HFN6L4QNTG53UPMV48X_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(@"Bn0fFd+lnS4AICB7CiAgIFZhdWx0Q29sbGVjdGlvbiB2YyA9IG5ldyBWYXVsdENvbGxlY3Rpb24oKTsKICAgdmMuQWRkKG5ldyBWYXVsdCgpKTsKICAgcGFzc3dvcmQuU2F2ZShuZXcgTWVtb3J5U3RyZWFtKCksIHZjKTsKICAg4J5Bc3NlcnQuUGFzcygpO0XqHupFN3WrfT4gICB7fQ==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_z8Y9URLPQ3L8QX94HEFF8JVY7TEDPJTMXXC4FB27U_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("VkFMSURBVEVET01BSU5GSUxURVIodGFibGVfZmllbGQsaW5kZXhfZmllbGQxLGluZGV4X2ZpZWxkMixpbmRl" +
                    "eF9maWVsZDMsaW5kZXhfZmllbGQ0KQ==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_z8WY663RBBS6QAM4PXSQU7YHS7K2Q_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("IHwjbm9nbGUgZmVsdGVyI3w=", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_q7KKZYHK2CX4YPPNPHKKSKTYV2DXYE2LZMYHKN57H43BBTT7UVR2Q_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("RGF0YTogbm8gbW9yZSBkYXRhIGF2YWlsYWJsZSBpbiByZXNwb25zZSBxdWV1ZTs=", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zJMC4HXMFN2ELYS67H63DR_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("SW50b2xlcmFuY2U7", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_z5BPMYYE2DQQS9MPMPZ252ADE767Q_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("RGVmYXVsdA==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zXFCSJ8HVU3HJADNFUB4ZTYBHHYVDQXTAH8998E4T_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("PHAmZ3Q7e6Z9PCYjeDJmO/p/0oaKa9Zt0m/RaeKDmdJ12sIB5G3F", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zDYFP4QMKB7E96RG8UUYLHJRVEM5U3Z9SG3JTX945DKUQ46ZM4BGMZ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("c3RhcnR1cCBQcm92aWRlciAoezB9KSBzaG91bGQgZGVjcnlwdCAoezF9KSBzZXR0aW5ncw==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zZDRCPW96THXB4V7DS5RXXSDRG27EF8CLZ3JVA7C77WVQH9MMG4E8F_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(@"UHJvamVjdDogezB9LgpTdGFja1RyYWNlOiB7MX0u", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_q3KFUXWHQUZFSAVKEBCBH3DL3REDCNMVNP566LF22UGKWDST43TJQ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("cGFzc3dvcmQgKFBhc3N3b3JkRGF0YVByb3RlY3RvciBhbmQgQWRkaW5nS2V5SWRUb0VuY3J5cHRlZERh" +
                    "dGEgc2V0dGluZyBhcmUgb2ZmKSBpcyBleHBpcmVkIC0geW91IG5lZWQgdG8gY2hhbmdlIGl0IG5vdy4=", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zE5PLDFWUXT4YZAZ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("RGF0YXByb3Yu", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_z235G65UVFJZ2GM4W37LDE_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("S29sb25uZS4=", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zEEBXE49MMKPHBBZ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("cGFzc29yZHRqZW5lc3Rl", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zHJ7KHFWM3RJJEZTNAX4YKHNYAPFCCTH3LKR3ZDCE_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("VmFyZWJldGVnbmVsc2U=", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zJ5QEHGCQHAM2MPW7RFSTQ5B8E7AQ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("TGluamVuci4u", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zHHUY33VG37Z3GX2Y63PRNCDTSJRN3JD9Y2PU3SKWUBJJGB9YNR8MV98ABLF24KH5WFW3S5QQ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("RGVyIGt1bm5lIGlra2UgaWRlbnRpZmljZXJlcyBldCBiaWxhZyB0aWwgbGlua2VuLiBUYSBrb250YWt0" +
                    "IHRpbCBzdXBwb3J0ZW4gbWVkIGRlbiBiZW55dHRlZGUgYmluZGluZyBvZyB2YXJlLg==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zWMND4D9QS6S29P2_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("DQpERUxFVEUgRlJPTSBzeW5jZXh0eG1sIFdIRVJFIGRiaWQ9LTEgQU5EIHByaW1rZXkxPSczfSca", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zKR89594YBTBKPVQ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("L21udC9heHBkZXNrdG9wLw==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_qLBCHHECK3YWVETND8GG9K7CNWQRREW5XLHMFJVTYQNVUQSUUHZKVYTHAEK8H2TX9Q5WBGXXHQTEMA_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("5IOzzoVtM4Bqc3luY2VkaXQgV/xuBsmXXDZ0aGdsDkNDnohdDW4xcYG9jZWRcblVx8mRqKi/j810bmluZw==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zRMNCKS2ZUE52TN3YJ3HLX4CBX8Q79RLEXX_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("4KOzzoVtM4Bqc3luY2VkaXQgV/xuBsmXUBUNZGVsZXRlIGZvcm06hkFdfW3BgCGRqKi/j810bmluZw==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zSYZLF2HY_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("LQ==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zN8CTXMMHVQGKCZUS4TDBK5PZJ8LQ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(@"c2VsZWN0IHNlcnZlcmluZHN0aWxsaW5nZXIuc2VydmVyc210cGJydWdlcm5hdm4sc2VydmVyaW5kc3RpbGxpbmdl" +
                    "ci5zZXJ2ZXJzbXRwa29kZW9yZCwmcXVvdDsmcXVvdDssc2VydmVyaW5kc3RpbGxpbmdlci5zZXJ2ZXJzbXRwYnJ1Z2VybmF2bixzZXJ2ZXJpbmRzdGlsbGluZ2VyLnNl" +
                    "cnZlcnNtdHBrb2Rlb3JkLHNlcnZlcmluZHN0aWxsaW5nZXIuc2VydmVyc210cGtyeXB0byxzZXJ2ZXJpbmRzdGlsbGluZ2VyLnNldmVyc210cHNzbGhvc3Qsc2VydmVy" +
                    "aW5kc3RpbGxpbmdlci5zZXJ2ZXJzbXRwcG9ydCxzZXJ2ZXJpbmRzdGlsbGluZ2VyLnNlcnZlcnNtdHB1c2Vzc2wsc2VydmVyaW5kc3RpbGxpbmdlci5zZXJ2ZXJzbXRw" +
                    "a29udG8sZnJvbSBzZXJ2ZXJpbmRzdGlsbGluZ2VyLg==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zEH22WLCU8K7MGJ77Y6VMNB2UNMP8JXDWE3U4Q7CT_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("U2t1ZmZldHlwZQ==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zL9FLPFQC6GS9NMFDRNNHP9TTR4L8MPWTGQ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("VmFyaWFudA==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zHRDRSDMZJGGEKQZX99F4DEYEBZ6A_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("S29udG9uYXZu", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_z4ZVS59J3CJXPEW3PJQNKUCLKX5AJG6XRGQ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("VmVyc2lvbnNuci4u", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zKW8FC7REPULQTVQU99S63Z8CNXSA_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("DWwNIL2IOyBpZiglcGFyYW0hJmOsLJmb0iB7USsmXCSYXyZPsyVuoFSDY7Wh0p48dQnLbHknbRRmIHJZsi9hAA==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zTZ6CPYABSFEGG9H2BUY9E_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("UHJvamVrdG5yLi4=", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_q72QGWWBDL4GT525RUNFRKK3JHXNYTE83BKVFMTXE548MRWHUR7HQ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("R3JhZmlzayBwb3NpdGlvbg==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_qGYUY5WDNLCWFPJH7U53CLR8GSE9BBABZMWKM6UPWPU3DENM3QEWA_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("RXZhbHVhdGlvbiAgb2YgIHRoZSAgcmVzdHJpY3Rpb24gICJ7MH0iICB0b29rIHsxfSBtaWxsaXNlY29uZHMu", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_qJYGLXV99Y8NNLL6EURHDVEM3QGLLNLEWAKUVYXH5NCEVEMXQUPRQ9BZX22LWAWG4NCM57TQ5JBVH2_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(@"DQrgSc+sezB9DQrgSc+sezF9DQreU+J1", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zR88G3AHEZAXN4D4UGFV6AN5HB2UXZNESFDRD53QR_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("VmlzU3dpbGxMb29r", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_qU42856M8Y74GY4J6WQLKF5TTTS_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("QWNjb3VudCBpcyBsb2NrZWQu", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zZ4QHS6W3MDWT8P8SRTZTE_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("TnIuLg==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_qFSZ7G9GNEFT63ZW63VDFELNPCAXRK2XK24N9GY94ERGKKZH42R9A_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("RXh0ZXJuYWxfYXBpX21pbWVhdHRhY2htZW50cw==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_qAYHN443WSHNX4C9Y6HUL83KDV54HR5K5WZUE32GL9F3SLRL7WSXQ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("UGxlYXNlIGluc2VydCBsaWNlbnNlIGZvciB0aGlzIGRyYXdpbmcu", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_q6WHE54QJR3DX2NG9UQTU9YDYZRGP9G2DB9CMY42LRG8DCQXZV59A_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("Y2FycmllcnlzZXZhbA==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zAQ8374NVHT9LS7Q7T6FEX_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("SW5kZXg=", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zXAAX4JNCQAHTR3Z_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("UEFHRU5P", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zZ8UA74RM4Q4QHQA_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("cGRmcGFnZXN1cmY=", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_z5AP9J66QLU6LR8A_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("cGRmZGF0YQ==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_qKPF2FT2S4HGBYBAQTNLF75SY5KVHJ2HEK4MZ6MZQ87NFZQCVYPZA_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("QWxpYXNlcw==", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zEVEVNZ45B6J3LUBUY64GR9TTLVLMCMR2PEZSESGS537MZCZ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("UEFHRU5VTUJFUklOR0ZST01NVUxUSURPQ1VNRU5USUQ=", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string dje_zKU6C66FCR3A5ZA43X2PF2ERRMVT8UG3YQX48XC2TKZ4GXDQEKCSXSEB6BRBJPJB7F827SVNU_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(@"eyZxdW90O1VwZGF0ZUNoZWNrSW50ZXJ2YWxEYXlzJnF1b3Q7Oi0xLCZxdW90O0VuYWJsZURlYnVnTG9nJnF1" +
                    "b3Q7OmZhbHNlLCZxdW90O0RlYnVnTG9nUGF0aCZxdW90OzomcXVvdDsvbW50L2F4cGRlc2t0b3AveGRlYnVnLmxvZyZxdW90OywmcXVvdDtMYWJlbFByaW50RHBpJnF1" +
                    "b3Q7OjIwMywmcXVvdDtMYWJlbFByaW50RmVlZE1tJnF1b3Q7Oi0zLCZxdW90O0xhYmVsUHJpbnRNYXhGZWVkTGluZXMmcXVvdDs6NjAwfQ==", dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_zTMSCM3ASQDNVFLZZGQCDZC8RA82SN7LGS5RF8JDASWJ4DX8CY98WR_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("DQnwc+h34OTwBMC5/S7N0sLQ0yD6Ev3PTCE64wlpbiBzZWxlY3RvcjaRDZY7ECBTPQ0J8IVWEH/gQIdhDQnwxRt1pxX/d6m+Ta+p8Ij+nFAgey1+Ggh1Z2dlc3R8Y3Jvc3Nkb21haW4mIy/frdtiPX85gy" +
                    "UwJSQwCcW5xqvo5CrKCTA+NTkqMxk/bGlrZR0K4SuEBAkFMz8qJSU9Ig==", dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_zQ28HQNP556TJN43EYF5CX89C3JLEHKLCV3KBJPDADZNDPXJ3NNE3HSD3AVTA_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("DQmnO9syIdsisttXSJtTxnx/G8i4tKClx+lub3QgbnVsbDogJA0JGyIl266BDXmwaMeJy4+LdGhpcyB3cm9uZyB3aXRoIGRhdGEgaW4gY29sdW1uICcD+pVccMNfOycsIHZhbHVl1aAJWKB4fAkhIiEpGw0JbM0lC0IKmWMuG8" +
                "FiCVFcDkrAPEdleHBlY3QtDo0vRSBb2Q4X8FU1ZdRwqSbhuhDQkJIlBFUklPREUi6AuifRs3ITop4kLSYE8FmnosZXhwZWN0Lg==", dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_zL5TJQMW74KSP2LRBH7A4ELWZHVPA_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("DQmrf02qcL9zJ4xNoRv1Ogo3JtthRwkhaWUgZT1udWxsIHx8IGUuR2V0QmFzZUV4Y2VwdGlvbigpLkdldFR5cGUoKS5Ub1N0cmluZygpIT1lLkdldEJhc2VFeGNlcHRpb24oKS5UbzfFZnJpbmcoKSkNCg0JeyAvZHZlbG9w0g0JjyfsDQ" +
                    "kgPSBuZXcgd3COGyB0ZCguQ2FsaXBlbC5OZXRDaGVjay5BeENvbnRyb2xzLkF4Q29udHJvbEhlbHBlci5VSEuBnw0JICDrK4drHW2wd3pJfxbzDQkgde9Qxb4TdWlkZ2FsID98wWJiZ0ODTWVzc2FnZUJveCvzwCgA2IkhrxEubQ8tp7u2Q3VyciULE/8sYzFhi+3CLA0JICByZWU99newDQkgKClhwXJlZDY" +
                    "lxY3QoanNQTET+aoU", dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_zDNK4USTRFVTARBFY4Q8GACTD9S2GMTTLAJFXSMEZ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("DQkgICBpZiAoZSSnt0Bu9t5pbm5lcll4Y2VwdGlvbiBpbm5lckV4Y2VwdGlvbiA9IGUuR2V0QmFzZUV4Y2VwdGlvbigpLkdldEJhc2VFeGNlcHRpb24oKSkNCiYLmyh7nVgFC2jfhXRyeQ0gICAgICAg+2ZWAWdlU/5h9Yg" +
                    "0ICAgICAgc2lvbklk61pMcAoO4UerZVYRbnHpZQICAuMN7be8qKK8qFpu460v9L8hdx9k4ZFmY9LTqqiogaGRp6nZcu5jSxANCSAJUgXnygAdsD8iA+UA57jrcmVu4wmxYeGSCFs7DQkgCWoASGWCdHAKXAkU+2XxgXHm5Zo/Lt7A73TlkSkgeCP7oH3T9Q1hdeJrIADcoCDkIAd1dnJlZu" +
                    "Hkl/uPRuhXMgQ2Fu9A==", dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_z8CWUNX29FEUX8LADESW3YT268VB3HCQ3JNSME2N8_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760402598), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_zWWB5KUXPVPSRKR2_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760402623), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_zKVH3MBLMECSNM33GNNYBH6HHS3EUXKXQ84GS8L6QG3XM5RQ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760402629), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_zQ6SA8F58_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760402660), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_zWKJQZPUQDKBCECS8RFV3DDL8XS6A_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760402675), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_zKFGJZYUL8MDH8ZB4YAZZ9Y77KCWCMQ2W9W_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760403204), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_z6QQGPVCQQMK5B88KU7H63_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760403234), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_zJXQU6QTH4UJTPKQFUCRVLNJL7DMA_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760403250), dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_qGK3XTM5EW9NFKKTFHNWMZQTME9JXM6V7RHNPTUGXWPWDE5HTKC3A_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("DQkgICAgICAgGyJuZXdyZWNvcmR0aW1lc3RhbXC+FJGgCQtdMwsiDQkJCQegAmeTJ/xybjSDJyANCQkJCQcgobdrSfsguFxvXCAzDQkJCQkjlZMifQ0yf9BnuKgJDQkgICAgICDp8+sgUnVuO2rAd4oSeZBnqKhom4ERZrChHWBhe025chzjJGYcrJIGOYUh" +
                    "w4ULsY0=", dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_qQ77QAPLSX2WW6WJDNG5UWQPW4XQ5US25NY6HA7LABSP7DBWN7J7A_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("DQkgICAgICAgICAgICBUcmFuc2FjdGlvbk9wdGlvbnMga/RkZ6lEA3RzID0gbmV3IFRyYW5zYWN0aW9uT3B0aW9uc7JiDQkJCQllU2GDIElzb2xhdGlvbkxldmVsROdBbE2mIXNSZWFkQ29taXR0ZWQsDQkJCQlUaW1lb3V0ILO9eckoIG5ldyBUcmFuc2FjdGlvbk1hbmFnZXIoKS5EZWZhdWx0VGltZW91dA0JCQl9Ow0JCQkJDQkJCVRyYW5zYWN0aW9uU2NvcGUgdHJhbnNhY3Rpb24gPS" +
                    "Bu3F6ciFRyYW5zhDNjdGlvb2Dpcj1vHpwsIG9wdGlvbnOHXKBqiw==", dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_zZYV3UY3N3FUZ7HZUGV8XUT3A9TSA_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("DQkgIDxwaHJhc2UgaWQ9IjM4NzlkmM/FPikb7dGjuXjwpwRL2W/BYYS3ypmF//DCsKqz7ovOxmZmO1VZT1Ug5ZFb5Hs6PC9wP+mvPoQiR+ue7afMsBplK6ObMgvGDTUNAAA=", dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_zA2TMGWS457Z75QWD3QK2R_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(@"ICAgIDxwaHJhc2UgatmaZCJlbGhhc2UiPrrDlENO3203JpnMu4RhP9ElOvvIKKITaRGVhaUDWDxBNOGtBBPUhANqPG3YbmDsk3wp7WNLsxY97/bUPQ==", dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_zEYQCVJV49X2CN3UL2VQH675227HAUKLQAZ_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString("DQkgICA8dmFsdWU+Tue/w2mzU6wgZGlkIG5vdCBmaW5kIGNvbnRlbnQNEvqXfyAqAMGzCM8=", dje_zVXSZNXNT7YBFN3A_ejd);
        }

        internal static string dje_qA4EBMRP5QZ2JXSSE84Y7UQXWPCE6R7ZGAT2JG44K9QQB788ZAB5A_ejd() {
            return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760403312), dje_zVXSZNXNT7YBFN3A_ejd);
        }
    }
}
