/*
 * Runs one command path against the OpenCM7.0 controller. The first slash segment is a dotted id
 * that chooses read or write and a named item. That item is resolved through HomeWindow.jsonDict
 * to a control-table id, then through HWProperty to an XML node that gives a length and an
 * address. Writes go out through ScratchHttp.writeDynamixel. Reads go through
 * ScratchHttp.readDynamixel and leave their value in the shared hashtable, which ScratchHttp
 * reports on poll. The returned COMM_RESULT feeds ScratchHttp.errorCheck.
 */
using System;
using System.Xml;
using UnityEngine;

using System.Threading;
using System.Collections;



public static class OpenCM70 {
    /// <summary>
    /// The path arrives with "GET /" and the HTTP version already removed by
    /// ScratchHttp.handleRequest. A non-numeric argument or a number outside Int16 throws out of
    /// this method, and ScratchHttp logs it, so that request never reaches errorCheck.
    /// </summary>
    public static COMM_RESULT doCommand(string header, ref Hashtable hashtable) {
        COMM_RESULT result = COMM_RESULT.TX_ERROR;

		// headers keeps the segments still percent-encoded, and the read branches use them as
		// hashtable keys, so poll reports keys in the form the client sent. parameters is the
		// decoded form, used for matching and for numbers.
		string[] headers = header.Split('/');
		string[] parameters = Uri.UnescapeDataString(header).Split('/');
		// With the initial COMMAND_* values, "w.ko.V01.motorSpeed" gives "w" at index 0,
		// command[1] "ko", command[2] "V01" and command[3] "motorSpeed".
		string[] command = parameters[ScratchHttp.LAS_ID].Split('.');
		string hwVersion = string.Empty;
		string itemidx = string.Empty;

		Debug.Log(DateTime.Now.ToString("hh:mm:ss.fff") + " : " + Uri.UnescapeDataString(header));

		// If the dotted id has fewer than four parts, the exception is swallowed and hwVersion and
		// itemidx stay empty.
		try{
			
			
			// hwVersion picks the hardware JSON: "w.ko.V01.ledColor" on platform "OpenCM7.0" gives
			// "ko.OpenCM7.0.V01", the same key resetAll uses. itemidx leaves out the platform and
			// the r/w letter, giving "ko.V01.ledColor", which keys this item's own option menu.
			hwVersion = command[ScratchHttp.COMMAND_LANG] + "." + TSKCommon.platform + "." + command[ScratchHttp.COMMAND_VER];
			itemidx   = command[ScratchHttp.COMMAND_LANG] + "." + command[ScratchHttp.COMMAND_VER] + "." + command[ScratchHttp.COMMAND_ID];

		} catch(Exception){
		}
		


		// Only version V01 is handled, and the r/w letter is compared case-insensitively. Any
		// other version or letter falls through and returns TX_ERROR.
		if(command[ScratchHttp.COMMAND_VER].Equals("V01")){
			if(command[ScratchHttp.COMMAND_RW].ToLower().Equals("w")){
				//w ko V01 buzzerIndex C 0.1초 버저에 입력할 음계 자동 시 도 레 미 파 솔 라 시 
				if(parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.buzzerIndex")){

					// The second write argument is a time in seconds scaled to tenths and
					// truncated, so "0.5" becomes 5. The first argument is a note name, looked up
					// in this item's menu to get pitch.
					int value = (int)(Convert.ToDouble(parameters[ScratchHttp.LAS_PARAM_WRITE + 1]) * 10);
					long  pitch = Convert.ToInt16( HomeWindow.jsonDict[hwVersion]["menus"][itemidx][parameters[ScratchHttp.LAS_PARAM_WRITE]].Index());

					// For the buzzer, the itemidx entry holds two control-table ids joined by a
					// dot. The first id gets the scaled time, and the second id, used below, gets
					// the pitch, always in that order.
					string itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString().Split('.')[0];

					XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemId);

					if(controlItem != null){
						int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
						int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);
						result = ScratchHttp.writeDynamixel(length, address, value);

						
					
						itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString().Split('.')[1];
					
						controlItem = HWProperty.getCMSingleNode("itemidx", itemId);

						if(controlItem != null){
							// If the second id has no node, the pitch write is skipped and result
							// keeps the outcome of the first write.
							Thread.Sleep(50);
							
							length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
							address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);
							result = ScratchHttp.writeDynamixel(length, address, pitch);
						}



					}

				}
				//w ko V01 buzzerMelody C 02.무야호. 03.아리랑. 04.학교종. 05.징글벨. 06.자동차. 07.생일축하. 08.파티
				else if(parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.buzzerMelody")){

					// Writes a fixed 255 to the first id of the pair, then, after the same 50 ms
					// gap, the melody number taken as given.
					int value = 255;
					long  note = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);		//1 ~ 8

					string itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString().Split('.')[0];

					XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemId);

					if(controlItem != null){
						int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
						int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);
						result = ScratchHttp.writeDynamixel(length, address, value);

						itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString().Split('.')[1];
						controlItem = HWProperty.getCMSingleNode("itemidx", itemId);

						if(controlItem != null){
							Thread.Sleep(50);
							length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
							address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);
							result = ScratchHttp.writeDynamixel(length, address, note);
						}
					}

				

				}
				//w ko V01 soundCount C 1~5
				else if(parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.soundCount")){
					// Single-item writes like this one use the whole itemidx entry as one id,
					// unlike the buzzer branches that split it.
					long playCount = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);

					string itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();

					XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemId);

					if(controlItem != null){
						int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
						int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);
						result = ScratchHttp.writeDynamixel(length, address, playCount);
					}
				}
				//w ko V01 motorSpeed C 왼쪽,오른쪽 L,R,정방향,역방향 CW,CCW,0~1023
				else if(parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.motorSpeed")){
					int index  = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);	//모터 인덱스
					// Direction is looked up in the shared "ko.V01.motorDirection" menu rather
					// than in this item's own menu, so motorSpeed and servoSpeed use the same
					// list.
					int dir    = Convert.ToInt16( HomeWindow.jsonDict[hwVersion]["menus"]["ko.V01.motorDirection"][parameters[ScratchHttp.LAS_PARAM_WRITE + 1]].Index());
					long value = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE + 2]);

					// With direction index 0 the speed is shifted up by 1024, so 500 becomes 1524
					// and 1500 is capped at 2047. Any other direction keeps the speed as is, so
					// 1500 becomes 1023.
					if(dir == 0){	//CCW
						value += 1024;
						if(value > 2047) value = 2047;	//10비트	1024 ~ 2047
					}else{
						if(value > 1023) value = 1023;	//			0 ~ 1023
					}

					string itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();

					XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemId);

					if(controlItem != null){
						int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
						// All motors share one item, and motor n sits at address + (n-1)*length.
						// With base A and length 2, motor 3 is written at A+4, and an index of 0
						// gives A-2.
						int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);

						//6EA Motor, Speed 1~6
						address += (index - 1) * length;

						result = ScratchHttp.writeDynamixel(length, address, value);
					}

				}
				//w ko V01 servoDriveMode C 모터1,모터2 M1,M2 회전,관절 R,J
				else if(parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.servoDriveMode")){
					
					int index  = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);	//모터 인덱스
					// The mode is the position of the argument in this item's own menu, written
					// unchanged into servo n's slot using the same (n-1)*length stride.
					long mode    = Convert.ToInt16( HomeWindow.jsonDict[hwVersion]["menus"][itemidx][parameters[ScratchHttp.LAS_PARAM_WRITE + 1]].Index());

					
					string itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();

					XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemId);

					if(controlItem != null){
						int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
						int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);

						address += (index - 1) * length;

						result = ScratchHttp.writeDynamixel(length, address, mode);

					}
				}
				//w ko V01 servoSpeed C 모터1,모터2 M1,M2 왼쪽,오른쪽 L,R,정방향,역방향 CW,CCW,0~99
				else if(parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.servoSpeed")){
					
					// Uses the same direction encoding, clamping and stride as motorSpeed, but
					// against the servoSpeed item.
					int index  = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);	//모터 인덱스
					int dir    = Convert.ToInt16( HomeWindow.jsonDict[hwVersion]["menus"]["ko.V01.motorDirection"][parameters[ScratchHttp.LAS_PARAM_WRITE + 1]].Index());
					long value = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE + 2]);

					if(dir == 0){	//CCW
						value += 1024;
						if(value > 2047) value = 2047;	//10비트	1024 ~ 2047
					}else{
						if(value > 1023) value = 1023;	//			0 ~ 1023
					}

					string itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();

					XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemId);

					if(controlItem != null){
						int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
						int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);

						address += (index - 1) * length;

						result = ScratchHttp.writeDynamixel(length, address, value);
					}

				}
				//w ko V01 servoPosition C 모터1,모터2 M1,M2 위치 0~99
				else if(parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.servoPosition")){

					int index   = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);	//모터 인덱스
					// Position has only an upper cap of 1023 and no direction offset.
					long value  = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE + 1]);
					if(value > 1023) value = 1023;	//			0 ~ 1023

					string itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();

					XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemId);

					if(controlItem != null){
						int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
						int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);
						
						address += (index - 1) * length;
						
						result = ScratchHttp.writeDynamixel(length, address, value);
					}
				}
				//w ko V01 LEDModule C LED모듈1..LED모듈3 M1..M3 지시대기 S,E 만들어진코딩 C , 만들어진노래 C
				else if(parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.LEDModule")){
					// The menu position of the chosen mode is written into slot n of the LEDModule
					// item.
					int index   = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);	//LED 모듈 인덱스
					long mode    = Convert.ToInt16( HomeWindow.jsonDict[hwVersion]["menus"][itemidx][parameters[ScratchHttp.LAS_PARAM_WRITE + 1]].Index());

					
					string itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();

					XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemId);

					if(controlItem != null){
						int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
						int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);

						//LED Module 1~3
						address += (index - 1) * length;

						result = ScratchHttp.writeDynamixel(length, address, mode);

					}
				}
				//w ko V01 userDevice C 눈 센서 초음파 마이크 모듈1~5 M1~M4
				else if(parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.userDevice")){
					int index   = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);	//장치 인덱스
					// The raw argument value is written into device slot n, with no range check.
					long value = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE + 1]);

					string itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();

					XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemId);

					if(controlItem != null){
						int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
						int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);
						
						//User Device, 1~5
						address += (index - 1) * length;
						
						result = ScratchHttp.writeDynamixel(length, address, value);
					}

				}
				//w ko V01 controllerAddress C ID,baud 바이트,워드,더블워드 B,W,D 0~255,.. 115200 1000000,..
				else if(parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.controllerAddress")){
					int address   = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);
					long value = Convert.ToInt64(parameters[ScratchHttp.LAS_PARAM_WRITE + 1]);

					// The address comes straight from the request, with no JSON or XML lookup. The
					// write width follows the value: 200 goes out as a byte, 300 as a word and
					// 70000 as a double word.
					int length = 1;

					if(value > 65535){
						length = 4;
					}else if(value > 255){
						length = 2;
					}else{
						length = 1;
					}


					result = ScratchHttp.writeDynamixel(length, address, value);

				}
				//w ko V01 ledColor C 몸통,좌측눈,우측눈 B,L,R 끄기,켜기 O,X
				else if(parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.ledColor")){
					// Here the menu position of the LED name is used as an address offset, not as
					// a value. Only the exact text "ON" writes 1; any other text writes 0.
					int address   = Convert.ToInt16( HomeWindow.jsonDict[hwVersion]["menus"][itemidx][parameters[ScratchHttp.LAS_PARAM_WRITE]].Index());	
					//on/off
					int value = parameters[ScratchHttp.LAS_PARAM_WRITE + 1].Equals("ON")?1:0;		


					string itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();

					XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemId);

					if(controlItem != null){
						int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
						int offsetAddress = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);

						//Block
						if(address == 3){
							// Menu position 3 writes the same value to offsets 0, 1 and 2 in turn,
							// 10 ms apart. result holds only the last write.
							for(int i = 0; i < address; i++){
								int writeAddress = offsetAddress + i;
								result = ScratchHttp.writeDynamixel(length, writeAddress, value);
								Thread.Sleep(10);
							}
						}
						//others
						else{
							// Positions 0 to 2 select the single LED at offset + position.
							offsetAddress += address;
							result = ScratchHttp.writeDynamixel(length, offsetAddress, value);
						}

					}
				}
				//w ko V01 playMotion C 동작 1~126
				else if(parameters[ScratchHttp.LAS_ID].Equals("w.ko.V01.playMotion")){
					// The motion number is written as given into the single playMotion item.
					long value  = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_WRITE]);

					string itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_ID]].ToString();

					XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemId);

					if(controlItem != null){
						int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
						int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);
						result = ScratchHttp.writeDynamixel(length, address, value);
					}
				}
			}
			else if(command[ScratchHttp.COMMAND_RW].ToLower().Equals("r")){
				Debug.Log(DateTime.Now.ToString("hh:mm:ss.fff") + " : ..... start");
				//r ko V01 controller I 버튼스위치 B,U,D,L,R,Enter,Esc,F1,F2,F3,F5 0:pressed,1:released
				if(parameters[ScratchHttp.LAS_ID].Equals("r.ko.V01.controller")){
					
					// Unlike the write branches, the itemidx key here is the argument (the button
					// name), not the command id, so each button resolves to its own control-table
					// item.
					string itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_PARAM_READ]].ToString();
					XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemId);
					
					if(controlItem != null){
						// pValue starts at -1. If the node's length is not 1, 2 or 4,
						// readDynamixel leaves it at -1, and poll skips negative entries, so that
						// key is never reported.
						long pValue = -1;
						int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
						int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);					
						result = ScratchHttp.readDynamixel(length, address, ref pValue);
						
						Debug.Log("value : " + pValue + " / " + length);

						// The reading is stored under the encoded segment after the button name
						// and replaces any earlier reading, so poll sees only the latest value per
						// key.
						if(hashtable.ContainsKey(headers[ScratchHttp.LAS_PARAM_READ + 1]))
							hashtable[headers[ScratchHttp.LAS_PARAM_READ + 1]] = pValue;
						else
							hashtable.Add(headers[ScratchHttp.LAS_PARAM_READ + 1], pValue);
						
					}
					Debug.Log(DateTime.Now.ToString("hh:mm:ss.fff") + " : ..... end");
				}
				//r ko V01 aux34 C 보조1,보조2 AUX1,AUX2 전원스위치,아날로드A3,아날로드4,리모컨수신 P,A3,A4,R
				else if(parameters[ScratchHttp.LAS_ID].Equals("r.ko.V01.aux34")){

					// The port number picks the slot with stride (index-1)*length. The next
					// argument names the itemidx entry, and the one after that is the result key.
					int index   = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_READ]);	//보조 포트 인덱스

					string itemId = HomeWindow.jsonDict[hwVersion]["itemidx"][parameters[ScratchHttp.LAS_PARAM_READ + 1]].ToString();

					XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemId);
					
					if(controlItem != null){
						long pValue = -1;
						int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
						int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);
						address += (index - 1) * length;

						result = ScratchHttp.readDynamixel(length, address, ref pValue);

						if(hashtable.ContainsKey(headers[ScratchHttp.LAS_PARAM_READ + 2]))
							hashtable[headers[ScratchHttp.LAS_PARAM_READ + 2]] = pValue;
						else
							hashtable.Add(headers[ScratchHttp.LAS_PARAM_READ + 2], pValue);
					}

				}
				//r ko V01 controllerAddress C ID,baud,publishrate 바이트,워드,더블워드 B,W,D 0~255,.. 115200 1000000,.. 30
				else if(parameters[ScratchHttp.LAS_ID].Equals("r.ko.V01.controllerAddress")){
					
					long pValue = -1;
					int address = Convert.ToInt16(parameters[ScratchHttp.LAS_PARAM_READ]);
					string length = parameters[ScratchHttp.LAS_PARAM_READ + 1];

					// The width match is case-sensitive: "WORD" reads 2 bytes, "DWORD" reads 4,
					// and anything else, including "BYTE", reads 1.
					int i_length = 1;

					if(length.Equals("WORD")){
						i_length = 2;
					}else if(length.Equals("DWORD")){
						i_length = 4;
					}else{
						i_length = 1;
					}

					result = ScratchHttp.readDynamixel(i_length, address, ref pValue);

					if(hashtable.ContainsKey(headers[ScratchHttp.LAS_PARAM_READ + 2]))
						hashtable[headers[ScratchHttp.LAS_PARAM_READ + 2]] = pValue;
					else
						hashtable.Add(headers[ScratchHttp.LAS_PARAM_READ + 2], pValue);
				}

				//r ko V01 controllerIrSensor C 적외선센서 IR 왼쪽,오른쪽 L,R 0~1023
				else if(parameters[ScratchHttp.LAS_ID].Equals("r.ko.V01.controllerIrSensor")){
					// Reads four raw bytes in one transfer starting at address 91 and builds two
					// values: value[0] from bytes 2 and 3, value[1] from bytes 0 and 1. They are
					// stored under the encoded segments at LAS_PARAM_READ and the one after it.
					byte[] pValue = new byte[4];

					result = ScratchHttp.readDynamixel(pValue.Length, 91, ref pValue);

					int[] value = new int[2];

					value[0] = DynamixelCTRL.makeWord(pValue[2], pValue[3]);
					value[1] = DynamixelCTRL.makeWord(pValue[0], pValue[1]);

					for(int i = 0;i < value.Length;i++){
						if(hashtable.ContainsKey(headers[ScratchHttp.LAS_PARAM_READ + i]))
							hashtable[headers[ScratchHttp.LAS_PARAM_READ + i]] = value[i];
						else
							hashtable.Add(headers[ScratchHttp.LAS_PARAM_READ + i], value[i]);
					}


				}
			}
		}

		// TX_ERROR here means no branch matched or the looked-up node was missing, and errorCheck
		// counts it as a failure.
		return result;
        

    }
}
