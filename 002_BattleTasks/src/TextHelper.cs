/// <summary>
/// The value PlayerPrefData.FriendChatSign holds while a friend's chat message is unread.
/// </summary>
public static class TextHelper
{
    public static string GetMessageSign()
    {
        return "1";
    }
}
