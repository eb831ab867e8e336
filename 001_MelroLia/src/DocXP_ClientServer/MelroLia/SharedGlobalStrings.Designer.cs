namespace MelroLia {
    public partial class SharedGlobalStrings {
        
        internal static string AlreadyConnected() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760403407), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QConfirmDeleteResearcher() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760403425), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QConfirmDeleteResearcherUsedInSignatureDocuments() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760402945), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string HistoryChanges() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760402986), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string HistoryStatus() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760402998), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string HistoryCurrent() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760403010), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string InvalidValues() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760403016), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QPublicKeyInvalid() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760403067), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QSignReceiverCertificateInvalid() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760403088), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QSignatureProofs() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760403118), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Researchers() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760403124), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string WrongPin() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760403160), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string ResearchersIsOnlyUsedInDMSMode() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760403194), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QConfirmDeleteDocumentVersion() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399646), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QConfirmDeleteRenditions() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399679), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string TransferManual() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399719), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string CannotCopyDocumentsDueProtocolEntry() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399741), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string CannotOpenSignedDocumentInEdit() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399782), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string DocumentTypeFixed() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399802), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FileTypeChanged() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399818), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string ExternalFileChanged() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399853), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QCancelPublishedNotActive() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399363), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string CreateCaseDocumentFromPublishedVersions() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399388), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string CommandIsReadonly() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399397), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string ConfirmDelete() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399421), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string ConfirmDeleteItems() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399445), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string CopyLocked() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399474), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Copies() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399489), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QDeletePath() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399510), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string ErrorWebRequestNotSuccessfull() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399542), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QConfirmDeleteSignatureDocument() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399558), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Standard() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399584), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string OnlyAdminsAreAllowedToChangeResponsibilities() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399600), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string DublicatedDataFound() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400156), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string ExportMail() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400170), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FileOnlyCanBeDeletedInDraftOrUndoFinalStatus() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400202), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QAddFileToEditingPerCheckIn() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400227), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QAddFileToEditingPerDirectEdit() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400256), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QAddFileToEditingPerSignature() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400293), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QAddFileToEditingPerSignatureFinished() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400326), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QAddFileToEditingPerSignatureProof() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400363), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QCancelCheckOut() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400383), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QConfirmDeleteColor() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399887), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string NoChanges() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399914), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QConfirmEditFinal() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399921), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QConfirmDeleteDMSColumn() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399932), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QSendPath() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399957), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QConfirmClose() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399987), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string ImportedContext() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760399993), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FileExtensionsUpper() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400005), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QAddFileToEditingCheckOut() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400033), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string BannersEditingPerSignature() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400066), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string AddSmallFiles() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400095), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string AddProperties() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400109), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string HistoryStatusSkull() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400640), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string ImportLargeFiles() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400665), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string SourceFilesCopiedToWorkingDirectory() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400688), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FixZip() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400721), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string DirectEdit() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400743), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string Successfull() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400759), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string MoveManual() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400789), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string SignatureProofConfirmReSign() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400817), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string OnlyAdminsAreAllowedToChangeOrDeleteResearchers() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400855), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FileIsLocked() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400890), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string CommandMissing() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400416), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string DocumentUnknown() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400467), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string OperationTimedOut() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400505), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string FileTransferedManually() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400552), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string QHelpOpen() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400577), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string RenditionOpenManual() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400606), dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string WarningIntegrityCheckFailedAtLeastOnce() {
            return GetResourceManager().GetString(StringDecryptor.Decrypt(1760400630), dje_zVXSZNXNT7YBFN3A_ejd);
        }
    }
}
