using System;

internal class Transport : Random
{
	private static Transport seedProvider = null;

	protected IBufferWriter generator;
	public Transport()
		: base(0)
	{
		generator = new RandomGenerator(new Sha1Hasher());
		AddSeed(GetRandomBytes(8));
	}
	public Transport(IBufferWriter random)
		: base(0)
	{
		generator = random;
	}
	private static readonly double DOUBLE_MASK = Math.Pow(2.0, 64);

    private static Transport GetSeedProvider()
	{
		if (seedProvider == null)
		{
			IBufferWriter sourceOfEntropy = new RandomGenerator(new DigestEngine());
			sourceOfEntropy = new BufferedStreamReader(sourceOfEntropy, 32);

			seedProvider = new Transport(sourceOfEntropy);
			seedProvider.AddSeed(DateTime.Now.Ticks);
			seedProvider.AddSeed(new ByteGenerator().GenerateBytes(24, true));
			seedProvider.GenerateBytes(1 + seedProvider.Next(32));
		}

		return seedProvider;
	}

	/// <summary>Create an array of pseudo-random bytes.</summary>
	/// <returns>A random array of size <c>length</c>.</returns>
	/// <param name="length">The number of bytes to create.</param>
	public virtual Byte[] GenerateBytes(Int32 length)
	{
		AddSeed(DateTime.Now.Ticks);

		Byte[] bytes = new Byte[length];
		NextBytes(bytes);

		return bytes;
	}

    public static Byte[] GetRandomBytes(int length)
	{
		return GetSeedProvider().GenerateBytes(length);
	}

    public override Int32 Next()
	{
		Int32 result;
		do
		{
			result = NextInt() & Int32.MaxValue;
		}
		while (result == Int32.MaxValue);

		return result;
	}

	public override Int32 Next(Int32 maxExclusive)
	{
		if (maxExclusive < 2)
		{
			if (maxExclusive < 0)
				throw new ArgumentOutOfRangeException("maxExclusive");

			return 0;
		}
		if ((maxExclusive & -maxExclusive) == maxExclusive)
		{
			// Fast path for power of two
			Int32 x = NextInt() & Int32.MaxValue;

			return (Int32)(((Int64)maxExclusive) * x >> 31);
		}

		Int32 bits;
		Int32 v;
		do
		{
			bits = NextInt() & Int32.MaxValue;
			v = bits % maxExclusive;
		}
		while ((bits - v + (maxExclusive - 1)) < 0);

		return v;
	}

	public override Int32 Next(Int32 minInclusive, Int32 maxExclusive)
	{
		{
			if (maxExclusive <= minInclusive)
			{
				if (maxExclusive != minInclusive)
					throw new ArgumentException("maxExclusive cannot be less than minInclusive");

				return minInclusive;
			}

			Int32 random;
			Int32 difference = maxExclusive - minInclusive;
			if (difference > 0)
				return minInclusive + Next(difference);

			do
			{
				random = NextInt();
			} while (random < minInclusive || random >= maxExclusive);

			return random;
		}
	}

	public override void NextBytes(Byte[] buffer)
	{
		generator.Append(buffer);
	}

	public override Double NextDouble()
	{
		return Convert.ToDouble((UInt64)NextLong())/DOUBLE_MASK;
	}

	public virtual Int32 NextInt()
	{
		byte[] intBytes = new byte[4];
		NextBytes(intBytes);

		int result = 0;
		for (int ii = 0; ii < 4; ++ii)
		{
			result = (result << 8) + (intBytes[ii]&0xFF);
		}
	    return result;
    }

	public virtual Int64 NextLong()
	{
		return ((Int64)(UInt32)NextInt())<<32
			| (UInt32)NextInt();
	}

	public virtual void AddSeed(Byte[] bytes)
	{
		generator.AddSeedMaterial(bytes);
	}

	public virtual void AddSeed(Int64 seed)
	{
		generator.AddSeedMaterial(seed);
	}
}
