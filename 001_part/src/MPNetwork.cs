/*
 * Wraps a native library's packet encryption so managed code works with plain byte arrays. Each
 * call that returns data copies the natively allocated buffer into a new array and then hands it
 * back through MP_NetworkReleaseBuffer; results are 0 on success, otherwise the native code or -1.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public static class MPNetwork
{
	// dll declare
	[DllImport("MProtect")]
	static private extern int MP_NetworkEncrypt(byte[] plainData, uint plainDataSize, out IntPtr encryptedData, out uint encryptedDataSize);
	
	[DllImport("MProtect")]
	static private extern int MP_NetworkDecrypt(byte[] encryptedData, out IntPtr plainData, out uint plainDataSize);
	
	[DllImport("MProtect")]
	static private extern int MP_NetworkGetRecvLength(byte[] dataHeader);
	
	[DllImport("MProtect")]
	static private extern void MP_NetworkReleaseBuffer(IntPtr buffer);
	
	/// <summary>
	/// On a nonzero result encryptedData is null and no buffer is released.
	/// </summary>
	public static int Encrypt(byte[] plainData, int plainDataSize, out byte[] encryptedData)
	{
		IntPtr ptrOut;
		uint encryptedDataSize;

		uint uintPlainDataSize = (uint)plainDataSize;
		
		int enResult = MP_NetworkEncrypt(plainData, uintPlainDataSize, out ptrOut, out encryptedDataSize);
		if (enResult != 0)
		{
			encryptedData = null;
			return enResult;
		}
		
		encryptedData = new byte[encryptedDataSize];
		Marshal.Copy(ptrOut, encryptedData, 0, (int)encryptedDataSize);
		
		MP_NetworkReleaseBuffer(ptrOut);

		return enResult;
	}

	/// <summary>
	/// Decodes one packet at recvBufferIdx: a 4-byte header gives the payload length, and header
	/// plus payload go to the decryptor. readSize is the bytes consumed, e.g. a header reporting
	/// 100 gives 104, so the caller can advance its index by it.
	/// </summary>
	public static int Decrypt(byte[] recvBuffer, int recvBufferSize, int recvBufferIdx, out byte[] recvPacket, out int readSize)
	{
		byte[] dataHeader = new byte[4];
		// The buffer must already hold the header and then the full payload from recvBufferIdx, or
		// Array.Copy throws.
		Array.Copy(recvBuffer, recvBufferIdx, dataHeader, 0x00, 0x04);

		byte[] encryptedData;
		int dataLength = MP_NetworkGetRecvLength(dataHeader);
		// Lengths under 15 are rejected with -1 before any copy or decryption.
		if (dataLength < 15)
		{
			recvPacket = null;
			readSize = 0;
			return -1;
		}
		
		encryptedData = new byte[dataLength + 0x04];
		Array.Copy(recvBuffer, recvBufferIdx, encryptedData, 0x00, dataLength + 0x04);

		IntPtr plainData;
		uint plainDataSize;
		int deResult = MP_NetworkDecrypt(encryptedData, out plainData, out plainDataSize);
		if (deResult != 0)
		{
			recvPacket = null;
			readSize = 0;
			return deResult;
		}

		recvPacket = new byte[plainDataSize];
		Marshal.Copy(plainData, recvPacket, 0, (int)plainDataSize);
		MP_NetworkReleaseBuffer(plainData);
		
		// encryptedDataSize + header(4byte) = read_size		
		readSize = encryptedData.Length;
		
		return 0;
	}

	/// <summary>
	/// Same decoding for a packet at the start of the buffer.
	/// </summary>
	public static int Decrypt(byte[] recvBuffer, int recvBufferSize, out byte[] recvPacket, out int recvPacketSize)
	{
		return Decrypt(recvBuffer, recvBufferSize, 0, out recvPacket, out recvPacketSize);
	}


	/// <summary>
	/// Exposes the native length query so a caller can read a payload length from a 4-byte header.
	/// </summary>
	public static int getLength(byte[] rbuffer){
		return MP_NetworkGetRecvLength(rbuffer);
	}
}
