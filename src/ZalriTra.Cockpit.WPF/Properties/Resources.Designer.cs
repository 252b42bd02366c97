namespace ZalriTra.Cockpit.WPF.Properties {
    
    
    /// <summary>
    ///   文字列のローカライズなどに使用する、型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直してください。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスによって使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalriTra.Cockpit.WPF.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、
        ///   すべての検索リソースの現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Adds a server を型指定してオーバーライドします。
        /// </summary>
        public static string AddServer {
            get {
                return ResourceManager.GetString("AddServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   All multi projects を型指定してオーバーライドします。
        /// </summary>
        public static string AllMultiProjects {
            get {
                return ResourceManager.GetString("AllMultiProjects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   All projects を型指定してオーバーライドします。
        /// </summary>
        public static string AllProjects {
            get {
                return ResourceManager.GetString("AllProjects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   WeBI統括コックピット を型指定してオーバーライドします。
        /// </summary>
        public static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ask operation for check out or view を型指定してオーバーライドします。
        /// </summary>
        public static string AskCheckOutOrView {
            get {
                return ResourceManager.GetString("AskCheckOutOrView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ask if the generated KZD data should be saved を型指定してオーバーライドします。
        /// </summary>
        public static string AskDataSaved {
            get {
                return ResourceManager.GetString("AskDataSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   データをダウンロードしますか？ を型指定してオーバーライドします。
        /// </summary>
        public static string AskDownload {
            get {
                return ResourceManager.GetString("AskDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ask operation for edit or view を型指定してオーバーライドします。
        /// </summary>
        public static string AskEditOrView {
            get {
                return ResourceManager.GetString("AskEditOrView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ask if the data should be uploaded to the server を型指定してオーバーライドします。
        /// </summary>
        public static string AskOkToUpload {
            get {
                return ResourceManager.GetString("AskOkToUpload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   参考資料をダウンロードしますか？ を型指定してオーバーライドします。
        /// </summary>
        public static string AskReferenceDownload {
            get {
                return ResourceManager.GetString("AskReferenceDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ask if edit should be discarded to terminate URAN を型指定してオーバーライドします。
        /// </summary>
        public static string AskToKillUran {
            get {
                return ResourceManager.GetString("AskToKillUran", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アップデートがあります。更新しますか？ を型指定してオーバーライドします。
        /// </summary>
        public static string AskUpdateSelf {
            get {
                return ResourceManager.GetString("AskUpdateSelf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   データをサーバーに送信しますか？ を型指定してオーバーライドします。
        /// </summary>
        public static string AskUpload {
            get {
                return ResourceManager.GetString("AskUpload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ask if edit state data should be sent to server when opening another project を型指定してオーバーライドします。
        /// </summary>
        public static string AskUploadWhenOpeningAnotherProject {
            get {
                return ResourceManager.GetString("AskUploadWhenOpeningAnotherProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ask if edit state data should be sent to server when viewing server list を型指定してオーバーライドします。
        /// </summary>
        public static string AskUploadWhenViewingServerList {
            get {
                return ResourceManager.GetString("AskUploadWhenViewingServerList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャンセル を型指定してオーバーライドします。
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入手できない を型指定してオーバーライドします。
        /// </summary>
        public static string CannotDownload {
            get {
                return ResourceManager.GetString("CannotDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   別のエディタが稼働中です を型指定してオーバーライドします。
        /// </summary>
        public static string CheckActiveEditor {
            get {
                return ResourceManager.GetString("CheckActiveEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   他のユーザーが編集中です を型指定してオーバーライドします。
        /// </summary>
        public static string CheckedOutByAnotherUser {
            get {
                return ResourceManager.GetString("CheckedOutByAnotherUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   チェックアウト を型指定してオーバーライドします。
        /// </summary>
        public static string CheckOut {
            get {
                return ResourceManager.GetString("CheckOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Manual を型指定してオーバーライドします。
        /// </summary>
        public static string CockpitManual {
            get {
                return ResourceManager.GetString("CockpitManual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   確認 を型指定してオーバーライドします。
        /// </summary>
        public static string Confirmation {
            get {
                return ResourceManager.GetString("Confirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバーとの接続に失敗しました。ユーザーIDとパスワードを確認してください。 を型指定してオーバーライドします。
        /// </summary>
        public static string ConfirmAuthenticationFailure {
            get {
                return ResourceManager.GetString("ConfirmAuthenticationFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクトのための新しいスケジュールを作成しますか？ を型指定してオーバーライドします。
        /// </summary>
        public static string ConfirmCreateSchedule {
            get {
                return ResourceManager.GetString("ConfirmCreateSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   現在WeBI統括コックピットに登録されているすべてのサービスは解除されます。
        ///続行しますか？ を型指定してオーバーライドします。
        /// </summary>
        public static string ConfirmServiceRemoval {
            get {
                return ResourceManager.GetString("ConfirmServiceRemoval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Create New Multi project を型指定してオーバーライドします。
        /// </summary>
        public static string CreateNewMultiProject {
            get {
                return ResourceManager.GetString("CreateNewMultiProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Create New Project を型指定してオーバーライドします。
        /// </summary>
        public static string CreateNewProject {
            get {
                return ResourceManager.GetString("CreateNewProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   スケジュールを作成する を型指定してオーバーライドします。
        /// </summary>
        public static string CreateSchedule {
            get {
                return ResourceManager.GetString("CreateSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   削除 を型指定してオーバーライドします。
        /// </summary>
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロード を型指定してオーバーライドします。
        /// </summary>
        public static string Download {
            get {
                return ResourceManager.GetString("Download", resourceCulture);
            }
        }
        
        /// <summary>
        ///   編集 を型指定してオーバーライドします。
        /// </summary>
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パスワードを入力する を型指定してオーバーライドします。
        /// </summary>
        public static string EnterPassword {
            get {
                return ResourceManager.GetString("EnterPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サービス名を入力する を型指定してオーバーライドします。
        /// </summary>
        public static string EnterServerName {
            get {
                return ResourceManager.GetString("EnterServerName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバーのURLを入力してください を型指定してオーバーライドします。
        /// </summary>
        public static string EnterServerUrl {
            get {
                return ResourceManager.GetString("EnterServerUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ユーザーIDを入力する を型指定してオーバーライドします。
        /// </summary>
        public static string EnterUserId {
            get {
                return ResourceManager.GetString("EnterUserId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エラー を型指定してオーバーライドします。
        /// </summary>
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバーエラー を型指定してオーバーライドします。
        /// </summary>
        public static string Error400 {
            get {
                return ResourceManager.GetString("Error400", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Another editor is running を型指定してオーバーライドします。
        /// </summary>
        public static string ExistsActiveEditor {
            get {
                return ResourceManager.GetString("ExistsActiveEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アップロードに失敗しました を型指定してオーバーライドします。
        /// </summary>
        public static string FailedToUpload {
            get {
                return ResourceManager.GetString("FailedToUpload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   禁止されています を型指定してオーバーライドします。
        /// </summary>
        public static string Forbidden {
            get {
                return ResourceManager.GetString("Forbidden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   禁止されています。参照し得る状態でデータをダウンロードしますか？ を型指定してオーバーライドします。
        /// </summary>
        public static string ForbiddenAndAskViewOnly {
            get {
                return ResourceManager.GetString("ForbiddenAndAskViewOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   URANを終了する を型指定してオーバーライドします。
        /// </summary>
        public static string KillUran {
            get {
                return ResourceManager.GetString("KillUran", resourceCulture);
            }
        }
        
        /// <summary>
        ///   KZDに間違いがあります。正しいデータをダウンロードしますか？ を型指定してオーバーライドします。
        /// </summary>
        public static string KzdSaveCheck {
            get {
                return ResourceManager.GetString("KzdSaveCheck", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ご指定のKZDに最新データが存在します。最新版をダウンロードするかを確認してください。（中止の場合更新しません） を型指定してオーバーライドします。
        /// </summary>
        public static string KzdUpdateCheck {
            get {
                return ResourceManager.GetString("KzdUpdateCheck", resourceCulture);
            }
        }
        
        /// <summary>
        ///   KZDにデータが含まれているため、アップロードされません。KZDにデータが含まれていないことを確認してください。（中止の場合アップロードしません） を型指定してオーバーライドします。
        /// </summary>
        public static string KzdUploadCheck {
            get {
                return ResourceManager.GetString("KzdUploadCheck", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アップロード完了。サーバーにデータが存在することを確認してください。 を型指定してオーバーライドします。
        /// </summary>
        public static string KzdUploadSuccessful {
            get {
                return ResourceManager.GetString("KzdUploadSuccessful", resourceCulture);
            }
        }
        
        /// <summary>
        ///   WeBI統括コックピットの複数起動は出来ません。 を型指定してオーバーライドします。
        /// </summary>
        public static string MultipleInstanceError {
            get {
                return ResourceManager.GetString("MultipleInstanceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Multi project を型指定してオーバーライドします。
        /// </summary>
        public static string MultiProject {
            get {
                return ResourceManager.GetString("MultiProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Multi project display set を型指定してオーバーライドします。
        /// </summary>
        public static string MultiProjectDisplaySet {
            get {
                return ResourceManager.GetString("MultiProjectDisplaySet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   いいえ を型指定してオーバーライドします。
        /// </summary>
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   バーコードを読んでください を型指定してオーバーライドします。
        /// </summary>
        public static string NoBarsFound {
            get {
                return ResourceManager.GetString("NoBarsFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アップロードするデータがありません を型指定してオーバーライドします。
        /// </summary>
        public static string NoDataToUpload {
            get {
                return ResourceManager.GetString("NoDataToUpload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   担当者に該当するワークグループがありません を型指定してオーバーライドします。
        /// </summary>
        public static string NoEditableGroups {
            get {
                return ResourceManager.GetString("NoEditableGroups", resourceCulture);
            }
        }
        
        public static string NoSchedulesRegistered {
            get {
                return ResourceManager.GetString("NoSchedulesRegistered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Notes を型指定してオーバーライドします。
        /// </summary>
        public static string Notes {
            get {
                return ResourceManager.GetString("Notes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   見つからない を型指定してオーバーライドします。
        /// </summary>
        public static string NotFound {
            get {
                return ResourceManager.GetString("NotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   有効なライセンスがありません を型指定してオーバーライドします。
        /// </summary>
        public static string NoValidLicense {
            get {
                return ResourceManager.GetString("NoValidLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   はい を型指定してオーバーライドします。
        /// </summary>
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ブラウザで開く を型指定してオーバーライドします。
        /// </summary>
        public static string OpenInBrowser {
            get {
                return ResourceManager.GetString("OpenInBrowser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   パスワード を型指定してオーバーライドします。
        /// </summary>
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Project を型指定してオーバーライドします。
        /// </summary>
        public static string Project {
            get {
                return ResourceManager.GetString("Project", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Project display set を型指定してオーバーライドします。
        /// </summary>
        public static string ProjectDisplaySet {
            get {
                return ResourceManager.GetString("ProjectDisplaySet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Project list を型指定してオーバーライドします。
        /// </summary>
        public static string ProjectList {
            get {
                return ResourceManager.GetString("ProjectList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サービスを登録する を型指定してオーバーライドします。
        /// </summary>
        public static string RegisterService {
            get {
                return ResourceManager.GetString("RegisterService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   再読み込み を型指定してオーバーライドします。
        /// </summary>
        public static string Reload {
            get {
                return ResourceManager.GetString("Reload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   必要な値が指定されていません を型指定してオーバーライドします。
        /// </summary>
        public static string RequiredValuesAreMissing {
            get {
                return ResourceManager.GetString("RequiredValuesAreMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   データを保存しますか？ を型指定してオーバーライドします。
        /// </summary>
        public static string SaveDataAndRetryUpload {
            get {
                return ResourceManager.GetString("SaveDataAndRetryUpload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   スケジュールテンプレート を型指定してオーバーライドします。
        /// </summary>
        public static string ScheduleTemplates {
            get {
                return ResourceManager.GetString("ScheduleTemplates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   テンプレートを選択する を型指定してオーバーライドします。
        /// </summary>
        public static string SelectScheduleTemplate {
            get {
                return ResourceManager.GetString("SelectScheduleTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバー一覧 を型指定してオーバーライドします。
        /// </summary>
        public static string ServerList {
            get {
                return ResourceManager.GetString("ServerList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバー名 を型指定してオーバーライドします。
        /// </summary>
        public static string ServerName {
            get {
                return ResourceManager.GetString("ServerName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバーの種類 を型指定してオーバーライドします。
        /// </summary>
        public static string ServerType {
            get {
                return ResourceManager.GetString("ServerType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サーバのURL を型指定してオーバーライドします。
        /// </summary>
        public static string ServerUrl {
            get {
                return ResourceManager.GetString("ServerUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   サービス名 を型指定してオーバーライドします。
        /// </summary>
        public static string ServiceNameLabel {
            get {
                return ResourceManager.GetString("ServiceNameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクトを登録しました を型指定してオーバーライドします。
        /// </summary>
        public static string ServiceRegistered {
            get {
                return ResourceManager.GetString("ServiceRegistered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   登録 を型指定してオーバーライドします。
        /// </summary>
        public static string ServiceRegisteredTitle {
            get {
                return ResourceManager.GetString("ServiceRegisteredTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクトを削除しました を型指定してオーバーライドします。
        /// </summary>
        public static string ServiceRemoved {
            get {
                return ResourceManager.GetString("ServiceRemoved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   登録解除 を型指定してオーバーライドします。
        /// </summary>
        public static string ServiceRemovedTitle {
            get {
                return ResourceManager.GetString("ServiceRemovedTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクトを更新しました を型指定してオーバーライドします。
        /// </summary>
        public static string ServiceUpdated {
            get {
                return ResourceManager.GetString("ServiceUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   プロジェクトの更新 を型指定してオーバーライドします。
        /// </summary>
        public static string ServiceUpdatedTitle {
            get {
                return ResourceManager.GetString("ServiceUpdatedTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   スケジュールテンプレート名 を型指定してオーバーライドします。
        /// </summary>
        public static string TemplateName {
            get {
                return ResourceManager.GetString("TemplateName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   強制終了 を型指定してオーバーライドします。
        /// </summary>
        public static string TerminateApp {
            get {
                return ResourceManager.GetString("TerminateApp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   認証エラー を型指定してオーバーライドします。
        /// </summary>
        public static string Unauthorized {
            get {
                return ResourceManager.GetString("Unauthorized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   他のユーザーが編集中です を型指定してオーバーライドします。
        /// </summary>
        public static string UnderEditByAnotherUser {
            get {
                return ResourceManager.GetString("UnderEditByAnotherUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アップデートが利用可能です を型指定してオーバーライドします。
        /// </summary>
        public static string UpdateAvailable {
            get {
                return ResourceManager.GetString("UpdateAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新しました バージョン {0} を型指定してオーバーライドします。
        /// </summary>
        public static string UpdatedSuccessfully {
            get {
                return ResourceManager.GetString("UpdatedSuccessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新をインストールしました を型指定してオーバーライドします。
        /// </summary>
        public static string UpdateInstalled {
            get {
                return ResourceManager.GetString("UpdateInstalled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   再起動後に有効になります を型指定してオーバーライドします。
        /// </summary>
        public static string UpdateTakeEffectAfterRestart {
            get {
                return ResourceManager.GetString("UpdateTakeEffectAfterRestart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アップロード を型指定してオーバーライドします。
        /// </summary>
        public static string Upload {
            get {
                return ResourceManager.GetString("Upload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ユーザーID を型指定してオーバーライドします。
        /// </summary>
        public static string UserId {
            get {
                return ResourceManager.GetString("UserId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   バージョン を型指定してオーバーライドします。
        /// </summary>
        public static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   バージョン情報 を型指定してオーバーライドします。
        /// </summary>
        public static string VersionInfo {
            get {
                return ResourceManager.GetString("VersionInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   参照し得る状態の項目が含まれています を型指定してオーバーライドします。
        /// </summary>
        public static string ViewOnly {
            get {
                return ResourceManager.GetString("ViewOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   はい を型指定してオーバーライドします。
        /// </summary>
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
