using System.Xml.Serialization;

/// <summary>
/// Integer grid coordinate, serialized as X and Y elements. As a struct it is copied on assignment.
/// </summary>
[System.Serializable]
public struct Vector2i
{
    [XmlElement("X")]
    public int x;
    [XmlElement("Y")]
    public int y;

    /// <summary>
    /// Initialize the Vector2i with the x and y components
    /// </summary>
    /// <param name="x"> The x component of the Vector2</param>
    /// <param name="y"> The y component of the Vector2</param>
    public Vector2i(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>   
    /// Copy constructor, copies another Vector2i
    /// </summary>
    /// <param name="v"> The Vector2i to copy </param>
    public Vector2i(Vector2i v)
    {
        x = v.x;
        y = v.y;
    }

    /// <summary>
    /// Sets this.x and this.y to 0
    /// </summary>
    public void Zero()
    {
        x = 0;
        y = 0;
    }

    /// <summary>
    /// Return the sum of vec1 and vec2 as a Vector2i
    /// </summary>
    /// <param name="vec1">The Vector2i to add the other Vector2i to </param>
    /// <param name="vec2">Other Vector2i that will be added</param>
    /// <returns>The sum of vec1 and vec2 as a new Vector2i</returns>
    public static Vector2i operator +(Vector2i vec1, Vector2i vec2)
    {
        return new Vector2i(vec1.x + vec2.x, vec1.y + vec2.y);
    }

    /// <summary>
    /// Return the difference of vec1 and vec2 as a Vector2i
    /// </summary>
    /// <param name="vec1">The Vector2i from the other one is to be subtracted</param>
    /// <param name="vec2">The Vector2i that will be subtracted</param>
    /// <returns>The difference of vec1 and vec2 as a new Vector2i</returns>
    public static Vector2i operator -(Vector2i vec1, Vector2i vec2)
    {
        return new Vector2i(vec1.x - vec2.x, vec1.y - vec2.y);
    }

    /// <summary>
    /// Return whether vec1 and vec2 are equal
    /// </summary>
    /// <param name="vec1">The Vector2i to compare</param>
    /// <param name="vec2">The other Vector2i to compare it with</param>
    /// <returns>Boolean true if the two are equal, else returns fale</returns>
    public static bool operator ==(Vector2i vec1, Vector2i vec2)
    {
        // Equality is component-wise; Equals defers to this operator, and GetHashCode must stay
        // consistent with both.
        return vec1.x == vec2.x && vec1.y == vec2.y;
    }

    /// <summary>
    /// Return whether vec1 and vec2 are not equal
    /// </summary>
    /// <param name="vec1">The Vector2i to compare</param>
    /// <param name="vec2">The other Vector2i to compare it with</param>
    /// <returns>Boolean true if the two are not equal, else returns fale</returns>
    public static bool operator !=(Vector2i vec1, Vector2i vec2)
    {
        return vec1.x != vec2.x || vec1.y != vec2.y;
    }

    /// <summary>
    /// Retrieves two Vector2i values and gets the Vector2i with the lesser x and y components
    /// </summary>
    /// <param name="a">Vector2i a, to calculate the Min </param>
    /// <param name="b">Vector2i b, to calculate the Min</param>
    /// <returns>Vector2i c, with the min value of Vector2i a and Vector2i b</returns>
    public static Vector2i Min(Vector2i a, Vector2i b)
    {
        // Min and Max work per component, so the result can be neither input: Min((1,5),(3,2)) is
        // (1,2).
        int minX = System.Math.Min(a.x, b.x);
        int minY = System.Math.Min(a.y, b.y);
        return new Vector2i(minX, minY);
    }

    /// <summary>
    /// Retrieves two Vector2i values and gets the Vector2i with the greater x and y components
    /// </summary>
    /// <param name="a">Vector2i a, to calculate the Max</param>
    /// <param name="b">Vector2i b, to calculate the Max</param>
    /// <returns>Vector2i c, with the max value of Vector2i a and Vector2i b</returns>
    public static Vector2i Max(Vector2i a, Vector2i b)
    {
        int maxX = System.Math.Max(a.x, b.x);
        int maxY = System.Math.Max(a.y, b.y);
        return new Vector2i(maxX, maxY);
    }

    /// <summary>
    /// Returns a string that represents the current object
    /// </summary>
    /// <returns>A string that represents the current object</returns>
    public override string ToString()
    {
        // Example: (3, 4).
        return "(" + x + ", " + y + ")";
    }

    /// <summary>Returns whether the other object is a Vector2i that is equal to the current one
    /// 
    /// </summary>
    /// <param name="obj"> Other object a Vector2i </param>
    /// <returns>True if the other objec is a Vector2i that is equal to the current one</returns>
    public override bool Equals(System.Object obj)
    {
        // Null or any other type compares unequal.
        if (obj is Vector2i)
        {
            Vector2i other = (Vector2i)obj;
            return other == this;
        }
        return false;
    }

    /// <summary>
    /// Gets the hash code of this object
    /// </summary>
    /// <returns> Hash code for the current instance</returns>
    public override int GetHashCode()
    {
        // Equal vectors always hash alike, but distinct ones can collide: (0,170) and (1,0) both
        // give 170. In an unchecked context a large x wraps instead of throwing.
        return x.GetHashCode() * 170 + y.GetHashCode();
    }
}
