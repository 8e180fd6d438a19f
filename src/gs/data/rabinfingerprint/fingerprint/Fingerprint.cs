/*
 * Declares a fingerprint that is fed single bytes or byte ranges and can be reset and read as T. A
 * windowed form can also pop a byte.
 */
namespace gs.data.rabinfingerprint.fingerprint
{
	public interface Fingerprint<T>
	{
		void pushBytes(byte[] bytes);
		void pushBytes(byte[] bytes, int offset, int length);

		void pushByte(byte b);

		void reset();

		T getFingerprint();
	}

	public interface WindowedFingerprint<T> : Fingerprint<T>
	{
		void popByte();
	}
}
