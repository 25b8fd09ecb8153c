/// <summary>
/// Carries the details of a moderation action: the id, login and name of the affected user, plus
/// the same three for the moderator. The constructor fills all six from a FileEntry. Each property
/// is mapped by Newtonsoft.Json to a snake_case key. The Serializable attribute lets formatters
/// that use fields store the six private backing fields.
/// </summary>
[System.Serializable]
public class ModerationEventArgs:System.EventArgs{private string userId;private string userLogin;private string userName;private string moderatorUserId;private string moderatorUserLogin;private string moderatorUserName;
/// <summary>
/// Each property only reads and writes its private backing field, with no checks or conversion.
/// </summary>
[Newtonsoft.Json.JsonPropertyAttribute("user_id")]
public string UserId{get{return userId;}set{userId=value;}}
[Newtonsoft.Json.JsonPropertyAttribute("user_login")]
public string UserLogin{get{return userLogin;}set{userLogin=value;}}
[Newtonsoft.Json.JsonPropertyAttribute("user_name")]
public string UserName{get{return userName;}set{userName=value;}}
/// <summary>
/// The moderator properties use the "moderator_" prefix on the same three key names used for the
/// target user.
/// </summary>
[Newtonsoft.Json.JsonPropertyAttribute("moderator_user_id")]
public string ModeratorUserId{get{return moderatorUserId;}set{moderatorUserId=value;}}
[Newtonsoft.Json.JsonPropertyAttribute("moderator_user_login")]
public string ModeratorUserLogin{get{return moderatorUserLogin;}set{moderatorUserLogin=value;}}
/// <summary>
/// The constructor below reads six members of source, so passing a null source throws a
/// NullReferenceException before anything is assigned.
/// </summary>
[Newtonsoft.Json.JsonPropertyAttribute("moderator_user_name")]
public string ModeratorUserName{get{return moderatorUserName;}set{moderatorUserName=value;}}public ModerationEventArgs(FileEntry source){UserId=source.UserId;UserLogin=source.UserLogin;UserName=source.UserName;ModeratorUserId=source.ModeratorUserId;ModeratorUserLogin=source.ModeratorUserLogin;ModeratorUserName=source.ModeratorUserName;}}
