/*
 * Drives a four-cylinder motion platform over a serial port. Pitch, roll and heave modifiers
 * become four cylinder lengths, then 16-bit set-points, then 14-byte frames carrying a CRC-16
 * checksum. StartPlatform must run first: it opens the port, sends a configuration frame and ramps
 * every cylinder up over five seconds. SendModifierToPlatform transmits only after
 * isPlatformStarted is set. StopPlatform ramps from the last sent pose down to zero before closing
 * the port, and StopPlatformEditor stops at once. Every set-point frame passes each value through
 * the security clamp.
 */
using System.IO.Ports;
using System.Linq;
using System;
using UnityEngine;
using System.Collections.Generic;

namespace LorreNix.PlatformPackage.MotionVR
{
	[Serializable]
	public class MotionVR_System_P5MP : MotionVR_System
	{
		// ####################################################### ATTRIBUTES
		#region Attributes

		// ---------------------------------------------------------
		//   PRIVATE ATTRIBUTES
		// ---------------------------------------------------------
		private SerialPort _serialPort;

		// ---------------------------------------------------------
		//   PUBLIC ATTRIBUTES
		// ---------------------------------------------------------
		public float cylinderLengthMin = 5f; // in cm
		/// <summary>
		/// This is also the divisor that maps a length to a logical value. With 5 and 20 cm, a
		/// cylinder at its shortest sits a quarter of the way from MIN_LOGICAL_VALUE to
		/// MAX_LOGICAL_VALUE.
		/// </summary>
		public float cylinderLengthMax = 20f; // in cm
		/// <summary>
		/// Centred share of the 0..0xFFFF range a frame may use. 0.95 keeps values within
		/// 1638..63896.
		/// </summary>
		[Range (0f,1f)]
		public float securityPercentage = 0.95f;
		#endregion
		// ####################################################### METHODS
		#region Methods
		// ---------------------------------------------------------
		//   OVERRIDEN METHODS
		// ---------------------------------------------------------
		
		internal override System.Collections.IEnumerator StartPlatform()
		{
			// We use a coroutine to give time to MotionVR_Manager's coroutine to complete
			// and initialise the platform only after having received its setting
			isPlatformStarted = OpenSerialPort();
			// Connection state mirrors whether the port opened and the configuration frame was
			// sent.
			isPlatformConnected = isPlatformStarted;
			int min = 0;
			// The ramp target, 0xFFFF × 0.625, rounds to 40959 (0x9FFF) for all four cylinders.
			int max = Mathf.RoundToInt(0xFFFF * 0.625f);
			int current = 0;

			isPlatformInitializing = true;
			if (isPlatformStarted)
			{
				const float duration = 5f;
				float time = 0f;
				// Time advances before the test, so the first frame already sends a step. Values
				// below the security floor are raised to it in SendLogicalValues.
				while ((time += Time.deltaTime) < duration)
				{
					current = IntegerLerp(min, max, time / duration);
					SendLogicalValues(new int[4] { current, current, current, current });
					yield return new WaitForEndOfFrame();
				}
				// The loop stops before t reaches 1, so the exact target is sent afterwards.
				SendLogicalValues(new int[4] { max, max, max, max });
			}

			// Initialised is set even when the port failed to open, which releases a WaitUntil on
			// isPlatformInitialized. isActive carries the failure.
			isPlatformInitialized = true;
			isPlatformInitializing = false;
			MotionVR_Manager.instance.isActive = isPlatformStarted;
			
			yield return null;
		}

		internal override System.Collections.IEnumerator StopPlatform(bool leaveOnStop)
		{
			// The starting pose is rebuilt from the last modifiers stored by
			// SendModifierToPlatform, using the same calculation.
			int[] currentLogicalValues = GetCylinderLogicalValues(GetCylindersLength(_wantedLogicalModifiers.InvertedRoll()));
			// The security clamp raises 0, so with the default percentage the ramp ends at 1638.
			int targetLogicalValue = 0;

			isPlatformInitializing = true;
			if (isPlatformStarted)
			{
				const float duration = 5f;
				float time = 0f;
				while ((time += Time.deltaTime) < duration)
				{
					SendLogicalValues(new int[4] {
						IntegerLerp(currentLogicalValues[0], targetLogicalValue, time / duration),
						IntegerLerp(currentLogicalValues[1], targetLogicalValue, time / duration),
						IntegerLerp(currentLogicalValues[2], targetLogicalValue, time / duration),
						IntegerLerp(currentLogicalValues[3], targetLogicalValue, time / duration)
					});
					yield return new WaitForEndOfFrame();
				}
				SendLogicalValues(new int[4] { targetLogicalValue, targetLogicalValue, targetLogicalValue, targetLogicalValue });
			}

			// Pending input and output are dropped before the port is closed.
			if (_serialPort != null && _serialPort.IsOpen)
			{
				Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Close serial port " + _serialPort.PortName);
				_serialPort.DiscardInBuffer();
				_serialPort.DiscardOutBuffer();
				_serialPort.Close();
			}
			isPlatformStarted = false;
			isPlatformConnected = false;
			MotionVR_Manager.instance.isActive = isPlatformStarted;
			isPlatformInitializing = false;
			isPlatformInitialized = false;

			// Quitting happens only after the ramp, the port closing and the flag reset.
			if(leaveOnStop)
				Application.Quit();

			yield return null;
		}

		/// <summary>
		/// The immediate variant sends one zero frame with no ramp and no yield, then closes the
		/// port and resets the flags. It leaves isPlatformInitializing untouched.
		/// </summary>
		internal override void StopPlatformEditor()
		{
			SendLogicalValues(new int[4] { 0, 0, 0, 0 });
			if (_serialPort != null && _serialPort.IsOpen)
			{
				Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Close serial port " + _serialPort.PortName);
				_serialPort.DiscardInBuffer();
				_serialPort.DiscardOutBuffer();
				_serialPort.Close();
			}
			isPlatformStarted = false;
			isPlatformConnected = false;
			MotionVR_Manager.instance.isActive = isPlatformStarted;
			isPlatformInitialized = false;
		}

		/// <summary>
		/// Mathf.Lerp clamps t. For example, 0 to 40959 at t = 0.5 gives 20479.5, which rounds to
		/// 20480.
		/// </summary>
		private int IntegerLerp(int a, int b, float t)
		{
			return Mathf.RoundToInt(Mathf.Lerp(a, b, t));
		}

		internal override void SendModifierToPlatform(LogicalModifiers logicalModifiers)
		{
			if (isPlatformStarted)
			{
				// StopPlatform starts its ramp from this stored value.
				_wantedLogicalModifiers = logicalModifiers;
				float[] cylinderLengthRatio = GetCylindersLength(_wantedLogicalModifiers.InvertedRoll());
				int[] cylinderLogicalValues = GetCylinderLogicalValues(cylinderLengthRatio);

				SendLogicalValues(cylinderLogicalValues);
			}
		}
		// ---------------------------------------------------------
		//   PRIVATE METHODS
		// ---------------------------------------------------------
		#region ---- PRIVATE METHODS

		private bool OpenSerialPort(float? customPowerCap = null)
		{
			// COMIndex defaults to -1 in MotionVR_UserSettings, so settings without a port fail
			// here before any SerialPort is created.
			if(MotionVR_Manager.GetUserSettings().COMIndex <= 0)
			{
				Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> Can't open port " + MotionVR_Manager.GetUserSettings().COMIndex);
				return false;
			}

			// If we don't add the prefix, it won't work on some COM numbers
			string comLink = "\\\\.\\COM" + MotionVR_Manager.GetUserSettings().COMIndex;
			_serialPort = new SerialPort(comLink);
			_serialPort.BaudRate = 19200;
			_serialPort.DataBits = 8;
			_serialPort.Parity = Parity.None;
			_serialPort.StopBits = StopBits.Two;
			_serialPort.RtsEnable = true;

			try
			{
				Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Trying to open serial port " + comLink);
				// Open throws when the port can't be opened. The catch below logs the error and
				// returns false.
				_serialPort.Open();
				if (!_serialPort.IsOpen)
				{
					Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Can't open serial port " + comLink);
					return false;
				}
				Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Serial port opened!");
				// The configuration frame goes out only once the port is open. StartPlatform
				// passes no cap, so full power is used.
				SendInitialisationString(customPowerCap);
				return true;
			}
			catch (Exception e)
			{
				Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> " + e.Message);
				return false;
			}
		}

		/// <summary>
		/// Clamps to 0..0xFFFF and formats four uppercase hex digits, e.g. 40959 becomes 9FFF.
		/// Callers split the result into a high byte string and a low byte string.
		/// </summary>
		private string IntToHex4(int value)
		{
			return Mathf.Clamp(value, 0, 0xFFFF).ToString("X4");
		}

		private void SendInitialisationString(float? customPowerCap)
		{
			float truePowerCap = 1f;

			if (customPowerCap != null)
				truePowerCap = (float)customPowerCap;

			// A cap of 0 or below becomes 0.01, which gives 655 after rounding 655.35. A cap above
			// 1 gives 0xFFFF.
			truePowerCap = Mathf.Clamp(truePowerCap, 0.01f, 1f);

			string power = IntToHex4(Mathf.RoundToInt(0xFFFF * truePowerCap));
			// Spaces are stripped before hashing, so the power bytes glued on without separators
			// still read as ten bytes in order. The checksum covers only those ten payload bytes.
			string crc = Get_CRC_16_CCITT_XMODEM("AA 01 04" + power.Substring(0, 2) + power.Substring(2, 2) + "00 00 00 00 00");
			// The frame has ten payload bytes, two checksum bytes with the high byte first, then
			// two fixed trailing bytes: 14 in total, like SendLogicalValues.
			SendHexToPlatform(new string[14] {
				"AA",
				"01",
				"04",
				power.Substring(0,2),
				power.Substring(2,2),
				"00",
				"00",
				"00",
				"00",
				"00",
				crc.Substring(0,2),
				crc.Substring(2,2),
				"55",
				"00"
			});
			Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Serial port configured (powerCap:" + truePowerCap + ")");
		}

		private float[] GetCylindersLength(LogicalModifiers logicalModifiers)
		{
			float[] cylinderLengthRatio = new float[4];

			// With the defaults the middle is 12.5 cm and the stroke 15 cm.
			float middleLength = (cylinderLengthMax + cylinderLengthMin) / 2f;
			float distMax = cylinderLengthMax - cylinderLengthMin;

			// Row 0 holds the pitch signs and row 1 the roll signs. For pitch, cylinders 0 and 1
			// move opposite to 2 and 3. For roll, cylinders 0 and 3 move opposite to 1 and 2.
			float[,] pitchRollSignByCylinder = new float[2, 4] { { -1, -1, 1, 1 }, { 1, -1, -1, 1 } };

			for (int i = 0; i < cylinderLengthRatio.Length; ++i)
			{
				cylinderLengthRatio[i] = GetCylinderLength(middleLength,
															distMax,
															logicalModifiers,
															pitchRollSignByCylinder[0, i],
															pitchRollSignByCylinder[1, i]
															);
			}

			return cylinderLengthRatio;
		}

		private float GetCylinderLength(float middleLength, float distanceMax, LogicalModifiers modifiers, float signPitch, float signRoll)
		{
			// tanPitch holds distanceMax divided by the tangent of the maximum angle. As a result,
			// a modifier of 1 contributes exactly distanceMax / 2.
			float tanPitch = distanceMax / Mathf.Tan(motionVR_Settings.MAX_PITCH_AMPLITUDE * Mathf.Deg2Rad);
			float tanRoll = distanceMax / Mathf.Tan(motionVR_Settings.MAX_ROLL_AMPLITUDE * Mathf.Deg2Rad);
			float l = middleLength;
			// Worked example with the defaults: pitch 1 alone gives 12.5 ± 7.5, so 20 or 5 cm
			// depending on the sign. Adding heave on top would pass the ends, and the clamp cuts
			// it back.
			l += signPitch * tanPitch * Mathf.Tan(motionVR_Settings.MAX_PITCH_AMPLITUDE * modifiers.Pitch * Mathf.Deg2Rad) / 2f;
			l += signRoll * tanRoll * Mathf.Tan(motionVR_Settings.MAX_ROLL_AMPLITUDE * modifiers.Roll * Mathf.Deg2Rad) / 2f;
			l += modifiers.Heave * distanceMax / 2f;

			return Mathf.Clamp(l, cylinderLengthMin, cylinderLengthMax);
		}

		private int[] GetCylinderLogicalValues(float[] cylinderLengths)
		{
			int[] logicalValues = new int[cylinderLengths.Length];

			for (int i = 0; i < cylinderLengths.Length; i++)
			{
				// With the defaults, 5 cm maps to a ratio of 0.25 and 20 cm to 1 between
				// MIN_LOGICAL_VALUE and MAX_LOGICAL_VALUE.
				logicalValues[i] = Mathf.RoundToInt(Mathf.Lerp(motionVR_Settings.MIN_LOGICAL_VALUE, motionVR_Settings.MAX_LOGICAL_VALUE, cylinderLengths[i] / cylinderLengthMax));
			}

			return logicalValues;
		}

		private void SendLogicalValues(int[] logicialValues)
		{
			// After two header bytes, each value is clamped and sent high byte then low byte. Four
			// values give ten payload bytes before the checksum.
			List<string> message = new List< string>() { "AA", "02" };

			for (int i = 0; i < logicialValues.Length; ++i)
			{
				string value = IntToHex4(GetSecurityClampedValue(logicialValues[i]));
				message.Add(value.Substring(0, 2));
				message.Add(value.Substring(2, 2));
			}

			// String.Join puts spaces between the byte strings, and the CRC routine strips them.
			string crc = Get_CRC_16_CCITT_XMODEM(String.Join(" ", message));
			message.Add(crc.Substring(0,2));
			message.Add(crc.Substring(2,2));
			message.Add("55");
			message.Add("00");

			SendHexToPlatform(message.ToArray());
		}

		private int GetSecurityClampedValue(int value)
		{
			// limit is half the excluded share: 0.95 gives 0.025, so the range is
			// 1638.375..63896.625 and FloorToInt yields 1638..63896. A percentage of 1 allows the
			// full 0..0xFFFF.
			float limit = (1f - securityPercentage) / 2;
			return Mathf.FloorToInt(Mathf.Clamp(value, limit * 0xFFFF, (1f-limit) * 0xFFFF));
		}

		private void SendHexToPlatform(string[] hex)
		{
			byte[] msg = GetBytesFromHex(hex);
			try
			{
				// Write errors, including a port that was never created or is already closed, are
				// logged and the frame is dropped.
				_serialPort.Write(msg, 0, msg.Length);
			}
			catch (Exception e)
			{
				Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> Can't send message : " + e.Message);
			}
		}

		private byte[] GetBytesFromHex(string[] Hex)
		{
			byte[] data = new byte[Hex.Length];
			for (int index = 0; index < Hex.Length; index++)
			{
				string byteValue = Hex[index];
				data[index] = Convert.ToByte(byteValue, 16);
			}
			return data;
		}



		#endregion
		// ---------------------------------------------------------
		//   STATIC METHODS
		// ---------------------------------------------------------
		public static string Get_CRC_16_CCITT_XMODEM(string hexaString)
		{
			// Pairs are read from even offsets, so an odd number of hex digits makes the last
			// Substring throw.
			hexaString = hexaString.Replace(" ", string.Empty);
			//Prepare HexString before using it for calculation
			//--> Cut off the pairs of hexacharacters and convert it into a byte array
			byte[] strBytes = Enumerable.Range(0, hexaString.Length)
				.Where(x => x % 2 == 0)
				.Select(x => System.Convert.ToByte(hexaString.Substring(x, 2), 16))
				.ToArray();
		
			// The 256-entry table for polynomial 0x1021 is rebuilt on every call.
			ushort[] crcTable = new ushort[256];
			ushort crc, c;

			// CRC Prelookup table
			for (int i = 0; i < crcTable.Length; ++i)
			{
				crc = 0;
				c = (ushort)(i << 8);
		
				for (int j = 0; j < 8; ++j)
				{
					if (((crc ^ c) & 0x8000) != 0)
						crc = (ushort)(crc << 1 ^ 0x1021);
					else
						crc = (ushort)(crc << 1);
					c = (ushort)(c << 1);
				}
		
				crcTable[i] = crc;
			}
		
			//Algorithm to calculate CRC
			crc = 0;
		
			for (int index = 0; index < strBytes.Length; ++index)
			{
				// Table-driven update from a zero start: the high byte of crc XOR the data byte
				// selects an entry, which is XORed with crc shifted left by eight bits.
				crc = (ushort)(crc << 8 ^ crcTable[((crc >> 8) ^ (0xFF & strBytes[index]))]);
			}
			// Four uppercase hex digits, high byte first, which callers split into two bytes.
			return crc.ToString("X4");
		}

		#endregion
	}
}
