// Stand-in for the Reactor engine's vector types: R2DVECTOR (X, Y) and R4DVECTOR (four components).
namespace Reactor
{
    public struct R2DVECTOR
    {
        public float X;
        public float Y;

        public static readonly R2DVECTOR Zero = new R2DVECTOR(0f, 0f);

        public R2DVECTOR(float X, float Y)
        {
            this.X = X;
            this.Y = Y;
        }

        public static R2DVECTOR operator +(R2DVECTOR A, R2DVECTOR B)
        {
            return new R2DVECTOR(A.X + B.X, A.Y + B.Y);
        }

        public static R2DVECTOR operator -(R2DVECTOR A, R2DVECTOR B)
        {
            return new R2DVECTOR(A.X - B.X, A.Y - B.Y);
        }

        public static R2DVECTOR operator *(R2DVECTOR A, float Scale)
        {
            return new R2DVECTOR(A.X * Scale, A.Y * Scale);
        }

        public static R2DVECTOR operator /(R2DVECTOR A, float Divider)
        {
            return new R2DVECTOR(A.X / Divider, A.Y / Divider);
        }

        public static bool operator ==(R2DVECTOR A, R2DVECTOR B)
        {
            return A.X == B.X && A.Y == B.Y;
        }

        public static bool operator !=(R2DVECTOR A, R2DVECTOR B)
        {
            return !(A == B);
        }

        public override bool Equals(object Other)
        {
            return Other is R2DVECTOR && this == (R2DVECTOR)Other;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y.GetHashCode();
        }

        public static R2DVECTOR Lerp(R2DVECTOR From, R2DVECTOR To, float Amount)
        {
            return From + (To - From) * Amount;
        }

        public static void Lerp(ref R2DVECTOR From, ref R2DVECTOR To, float Amount, out R2DVECTOR Result)
        {
            Result = Lerp(From, To, Amount);
        }
    }

    public struct R4DVECTOR
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public R4DVECTOR(float X, float Y, float Z, float W)
        {
            this.X = X;
            this.Y = Y;
            this.Z = Z;
            this.W = W;
        }
    }
}
