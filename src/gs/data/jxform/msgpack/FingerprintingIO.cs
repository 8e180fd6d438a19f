/*
 * Declares input and output sides that can turn fingerprinting on or off and report the current
 * fingerprint as an object or a long. Here Fingerprint is an alias for Fingerprint<long>.
 */
using Fingerprint = gs.data.rabinfingerprint.fingerprint.Fingerprint<long>;
namespace gs.data.jxform.msgpack
{
	public interface FingerprintingInput
	{
		bool isFingerprintingEnabled();

		void enableFingerprinting(bool flag);

		Fingerprint getFingerprint();

		long getFingerprintLong();
	}

	public interface FingerprintingOutput 
	{
		/// <summary>
		/// Only the output side can be seeded with an initial fingerprint.
		/// </summary>
		void setInitialFingerprint(Fingerprint fp);

		Fingerprint getFingerprint();

		bool isFingerprintingEnabled();

		void enableFingerprinting(bool flag);

		long getFingerprintLong();
	}
}
