/// <summary>
/// SDK 使用消息标记符
/// </summary>
public class HSDKFlag
{
	#region 消息
	/// <summary>
	/// 消息 status 字段的 key
	/// </summary>
	public const string MSG_STATUS_KEY = "STATUS";
	/// <summary>
	/// 消息状态，成功
	/// </summary>
	public const string MSG_STATUS_OK = "OK";
	/// <summary>
	/// 消息状态，错误
	/// </summary>
	public const string MSG_STATUS_ERROR = "Error";

	/// <summary>
	/// 消息内容中的 ID 字段 key
	/// </summary>
	public const string MSG_ID_KEY = "ID";
	/// <summary>
	/// 消息内容中的 渠道 字段 key
	/// </summary>
	public const string MSG_CHANNEL_KEY = "CHANNEL";

	/// <summary>
	/// 消息内容中的 失败原因 字段 key
	/// </summary>
	public const string MSG_REASON_KEY = "REASON";
	/// <summary>
	/// 取消失败原因值
	/// </summary>
	public const string MSG_REASON_CANCEL = "Cancel";
	/// <summary>
	/// 超时失败原因值
	/// </summary>
	public const string MSG_REASON_TIMEOUT = "Timeout";

	/// <summary>
	/// 消息内容中的 用户 的 openid 字段 key
	/// </summary>
	public const string MSG_USER_OPENID_KEY = "OPENID";
	/// <summary>
	/// 消息内容中的 用户 的 昵称 字段 key
	/// </summary>
	public const string MSG_USER_NAME_KEY = "NAME";
	/// <summary>
	/// 消息内容中的 用户 头像地址 字段 key
	/// </summary>
	public const string MSG_USER_URL_KEY = "URL";
	/// <summary>
	/// 消息内容中的 用户 附加信息 字段 key
	/// </summary>
	public const string MSG_USER_DATA_KEY = "DATA";
	/// <summary>
	/// 消息内容中的 用户 实名信息 字段 key
	/// </summary>
	public const string MSG_REAL_NAME_KEY = "REALNAME";
	/// <summary>
	/// 消息内容中的 用户 微信备用 OpenId  字段 key
	/// </summary>
	public const string MSG_USER_WXOPID_KEY = "WXOPID";
	/// <summary>
	/// 消息内容中的 用户 微信备用昵称  字段 key
	/// </summary>
	public const string MSG_USER_WXNICK_KEY = "WXNICK";
	/// <summary>
	/// 消息内容中的 用户 微信备用头像 字段 key
	/// </summary>
	public const string MSG_USER_WXICON_KEY = "WXICON";
	#endregion
}
