/*
 * Holds a user's sign-in settings. ToString prints Pwd as "********" when it is set and as '' when
 * it is null or empty.
 */
using System;
using System.Linq;
using System.Text;


namespace ZalriTra.Planow
{
    [Serializable]
    public class UserConfiguration
    {
        public string UserId { get; set; }
        public string Pwd { get; set; }
        public int Timeout { get; set; }
        public Boolean ViewUserId { get; set; }

        /// <summary>
        /// デバッグ用に設定値を文字列として返す
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For example, UserId "u1", a set Pwd, Timeout 30 and ViewUserId true give: UserId =
            // 'u1', Pwd = '********', TimeOut = 30, ViewUserId = True.
            return new StringBuilder()
                            .Append("UserId = '").Append(this.UserId).Append("', ")
                            .Append("Pwd = '").Append(string.IsNullOrEmpty(this.Pwd) ? "" : "********").Append("', ")
                            .Append("TimeOut = ").Append(this.Timeout).Append(", ")
                            .Append("ViewUserId = ").Append(this.ViewUserId).ToString();
        }
    }
}
