/*
 * Keeps one topic-name string in a single place, so each piece of code that refers to it names the
 * same topic.
 */
namespace RALMETEC.Matching.Plugin.Utils
{
    public static class Consts
    {
        /// <summary>
        /// 宿主的清空通知
        /// </summary>
        public const string Topic_Clear = "RALMETEC_Clear";
    }
}
