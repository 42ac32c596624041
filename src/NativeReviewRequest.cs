/// <summary>
/// Provides a static RequestReview call whose body is empty, so calling it has no effect.
/// </summary>
public class NativeReviewRequest {
    public static void RequestReview() {
    }
}
