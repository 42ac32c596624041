/// <summary>
/// Records where one text line's characters sit in a stream of six vertices per character, so
/// Line(12, 3) starts at 12, ends at 29 and covers 18 vertices.
/// </summary>
public class Line 
{
	private int _startVertexIndex;

	private int _endVertexIndex;

	private int _vertexCount;

	public Line(int startVertexIndex, int length)
	{
		this._startVertexIndex = startVertexIndex;
		this._endVertexIndex = length * 6 - 1 + startVertexIndex;
		this._vertexCount = length*6;
	}

	public int StartVertexIndex
    {
		get
        {
			return this._startVertexIndex;
		}
	}

	public int EndVertexIndex
    {
		get
        {
			return this._endVertexIndex;
		}
	}

	public int VertexCount
    {
		get
        {
			return this._vertexCount;
		}
	}
}
