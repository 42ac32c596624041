/// <summary>
/// One message of the chat feed as the server sends it, with its likes and replies.
/// </summary>
public class ChatMessage {
    public string id;
    public string pid;
    public string msg;
    public int img;
    public string nick;
    public string time;
    public int title;
    public int like_count;
    public int comment_count;
    public string[] like_ids;
    public ChatRevertMessage[] comments;
}

public class ChatMessages {
    public ChatMessage[] list;
}
