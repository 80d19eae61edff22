/// <summary>
/// Values kept across scenes: the saved record numbers and the activity's button counts.
/// </summary>
public static class GlobalValue
{
    public static int[] TheRecordNumber;
    public static int VideoAppear;
    public static int CommentAppear;
}
