namespace ConciergeApp.Utility
{
    /// <summary>
    /// リソースの保存を扱うインターフェース。
    /// </summary>
    public interface IResourceSaver
    {
        /// <summary>
        /// 一時ファイルを指定したフォルダに保存する
        /// </summary>
        /// <param name="saveDirectoryFullPath"></param>
        /// <param name="fileName"></param>
        /// <param name="tempFileFullPath"></param>
        void saveFile(string saveDirectoryFullPath, string fileName, string tempFileFullPath);

        /// <summary>
        /// 名称の長さを制限する
        /// </summary>
        /// <param name="targetText"></param>
        /// <param name="limitLength"></param>
        /// <returns></returns>
        string limitNameLength(string targetText, int limitLength);
    }
}
