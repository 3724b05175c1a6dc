namespace Communicator.Util
{
    public static class Generics
    {
        /// <summary>
        /// Creates a T through its public constructor taking exactly (A1).
        /// </summary>
        public static T Construct<T, A1>(A1 a1)
        {
            return (T)typeof(T).GetConstructor(new[] { typeof(A1) }).Invoke(new object[] { a1 });
        }

        /// <summary>
        /// Creates a T through its public constructor taking exactly (A1, A2).
        /// </summary>
        public static T Construct<T, A1, A2>(A1 a1, A2 a2)
        {
            return (T)typeof(T).GetConstructor(new[] { typeof(A1), typeof(A2) }).Invoke(new object[] { a1, a2 });
        }
    }
}
