using System;
using System.Text;
using System.Xml;
using UnityEngine;

using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using TaldeNex;

public static class ScratchHttp
{
    /// <summary>
    /// Loop flag for start. stop clears it, but the loop checks it only between connections.
    /// </summary>
    private static bool run = false;

    private static NetworkStream stream;
    private static bool connected = false;
    /// <summary>
    /// Time of the last platform command; poll and reset_all do not update it.
    /// </summary>
    private static DateTime lastDateTime;
    /// <summary>
    /// Consecutive failures as counted by errorCheck; any success sets it back to 0.
    /// </summary>
    private static int failCount = 0;

    public static int COMMAND_LANG = 1;
    public static int COMMAND_VER = 2;
    public static int COMMAND_ID = 3;

    /// <summary>
    /// These two have no initializer, so they are 0 unless assigned: the r/w letter is the first
    /// dotted part, and the dotted id is the first slash segment.
    /// </summary>
    public static int COMMAND_RW;
    public static int LAS_ID;

    /// <summary>
    /// Write and read arguments start at the third slash segment; the handlers shown never read the
    /// second one.
    /// </summary>
    public static int LAS_PARAM_WRITE = 2;
    public static int LAS_PARAM_READ = 2;

    /// <summary>
    /// Text returned by poll. A value starting with "_busy" is resent unchanged and kept; otherwise
    /// poll appends readings and clears the text after sending.
    /// </summary>
    public static string pollResult = string.Empty;

    /// <summary>
    /// Readings keyed by request segment, filled by the platform handlers through ref and cleared
    /// by start and resetAll.
    /// </summary>
    private static Hashtable hashtable;
	private static TcpListener server;
    private static TcpClient client;
	/// <summary>
	/// Set when start ends through a SocketException, including the one a blocked accept raises
	/// when the listener is stopped.
	/// </summary>
	public static bool socketException = false;

    public static void start()
    {
		socketException = false;
		// The table must exist before resetAll runs, because resetAll clears it at the end.
		if(hashtable == null){
			hashtable = new Hashtable();
		}else{
			hashtable.Clear();
		}
		
        run = true;

        try
        {
			connected = true;
            failCount = 0;
            lastDateTime = DateTime.Now;

            Int32 port = 8099;
            IPAddress localAddr = IPAddress.Parse("127.0.0.1");

            // A listener left from an earlier run is stopped first so the port can be bound again.
            if (server != null)
            {
                server.Stop();
                server = null;

            }

            server = new TcpListener(localAddr, port);
            server.Start();


			// Reset All
			resetAll();

            // Each connection serves exactly one request: accept, handle the first line, close. A
            // connection is never kept open for a second request.
            while (run)
            {
				
				if(client != null)
					client.Close();

                client = server.AcceptTcpClient();

                stream = client.GetStream();
                handleRequest();

                client.Close();

            }
        }
		catch(SocketException ex)
        {
			Debug.Log("SocketException : " + ex);
			connected = false;		
			socketException = true;
            return;

        }
        finally
        {
            // This runs after the return in the catch as well, so the listener is stopped on both
            // exits.
            Debug.Log("server.Stop");
            server.Stop();
            connected = false;
			
        }
    }

    private static void handleRequest()
    {
        String request = string.Empty;
        int index;

		// Reads chunks of up to 5000 bytes until a newline has arrived. A read error or a closed
		// socket returns without sending anything, and bytes after the first line are ignored.
		while ((index = request.IndexOf('\n')) < 0) {
			Byte[] buffer = new Byte[5000];
			int bufferLength = -1;

			try{
				bufferLength = stream.Read(buffer, 0, buffer.Length);
			}catch(Exception){
			}

			if(bufferLength <= 0) {
				Debug.Log("Socket closed; no HTTP header.");
				return;
			}

			Byte[] tempBuffer = new Byte[bufferLength];
			Array.Copy(buffer, tempBuffer, bufferLength);

			request += Encoding.Default.GetString(tempBuffer);
		}

        String headerLine = request.Substring(0, index);
        // Lines that do not start with "GET " are dropped with no response.
        if (headerLine.IndexOf("GET ") != 0)
        {
            return;
        }

        index = headerLine.IndexOf("HTTP/1");
        if (index < 0)
            return;

        // For "GET /poll HTTP/1.1", "HTTP/1" is at 10, so index-1 is 9 (the space before it), and
        // Substring(5, 4) leaves "poll".
        int firstSlash = index - 1;

        int varNameStart = "GET /".Length;
        headerLine = headerLine.Substring(varNameStart, firstSlash - varNameStart);

        try
        {
            // Exceptions from the platform handlers are logged here, so a bad request neither ends
            // the loop nor adds to failCount.
            doCommand(headerLine);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    public static void resetPollResult()
    {
        pollResult = string.Empty;
    }

    private static void doCommand(string header)
    {

		// The limit is checked before the command runs. With a limit of 3, the fourth straight
		// failure raises failCount to 4, and the next request stops the server and gets no
		// response.
		if(failCount > ConnectionWindow.MAX_FAIL_COUNT){
			connected = false;
			ScratchHttp.stop();
			return;
		}

        /* Poll */
        if (Uri.UnescapeDataString(header).Equals("poll"))
        {
			// Each stored reading of 0 or more is appended as "r.value/<key> <value>" on its own
			// line. int.Parse requires every stored value to print as an integer.
			if(!pollResult.StartsWith("_busy")){
				foreach(DictionaryEntry t in hashtable){
					if(int.Parse(t.Value.ToString()) >= 0)
					{
						pollResult += ("r.value/" + t.Key + " " + t.Value + "\n");
					}
				}

				sendResponse(pollResult);
				pollResult = string.Empty;
			}else{
				sendResponse(pollResult);
			}
        }
		else if(Uri.UnescapeDataString(header).Equals("reset_all")){
			// reset_all sends no response.
			resetAll();
		}
        else
        {
             lastDateTime = DateTime.Now;

				// A platform not listed here does nothing and leaves failCount unchanged.
				if(TSKCommon.platform.Equals("CM-150")){
					errorCheck(Cm150.doCommand(header, ref hashtable));
				}else if(TSKCommon.platform.Equals("CAR_CONT")){
                    errorCheck(Carcont.doCommand(header, ref hashtable));
				}else if(TSKCommon.platform.Equals("OpenCM7.0")){
					errorCheck(OpenCM70.doCommand(header, ref hashtable));
				}
        }
    }

	private static void resetAll(){

		Debug.Log("reset All");
		
		if(TSKCommon.platform.Equals("CM-150"))
		{
			// Slot 0 is an unused placeholder so the loop can count from 1.
			string[]  itemidx  = {
				""	//index 0
				,HomeWindow.jsonDict["ko.CM-150.V01"]["itemidx"]["w.ko.V01.motorSpeed"].ToString()
				,HomeWindow.jsonDict["ko.CM-150.V01"]["itemidx"]["w.ko.V01.motorSpeed"].ToString()
				,HomeWindow.jsonDict["ko.CM-150.V01"]["itemidx"]["w.ko.V01.servoSpeed"].ToString()
				,HomeWindow.jsonDict["ko.CM-150.V01"]["itemidx"]["w.ko.V01.servoSpeed"].ToString()
			};
			
			for(int i=1;i<=4;i++){		
				XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemidx[i]);
				if(controlItem != null){
					int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
					
					//Motor, Speed 0~255; the servos count again from their own first address
					int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);
					// The offset restarts for the servos: i = 1, 2 give offsets 0, 1 in
					// motorSpeed, and i = 3, 4 give offsets 0, 1 in servoSpeed.
					address += (i <= 2 ? i - 1 : i - 3) * length;

					writeDynamixel(length, address, 0);
					Thread.Sleep(10);
				}
			}
			
			// After the last zero write it waits, then discards whatever the serial port has
			// buffered before the next command.
			Thread.Sleep(50);
			
			//Communication Receive Buffer Initialization
			SerialPortCTRL.ReadExisting();
		}else if(TSKCommon.platform.Equals("CAR_CONT")){
	          string[]  itemidx  = {
	              ""  //index 0
	              ,HomeWindow.jsonDict["ko.CAR_CONT.V01"]["itemidx"]["w.ko.V01.motorSpeed"].ToString()
	              ,HomeWindow.jsonDict["ko.CAR_CONT.V01"]["itemidx"]["w.ko.V01.motorSpeed"].ToString()
	          };

	          for(int i=1;i<=2;i++){        
	              XmlNode controlItem = HWProperty.getCMSingleNode("itemidx", itemidx[i]);
	              if(controlItem != null){
	                  int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
	                  
	                  //Motor, Speed 0~255
	                  int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);
	                  address += (i - 1) * length;

	                  writeDynamixel(length, address, 0);
	                  Thread.Sleep(10);
	              }
	          }
	          
	          Thread.Sleep(50);
	          
	          //Communication Receive Buffer Initialization
	          SerialPortCTRL.ReadExisting();
	        }else if(TSKCommon.platform.Equals("OpenCM7.0")){
			XmlNode controlItem = null;
			string[]  itemidx  = {
				""	//index 0
				,HomeWindow.jsonDict["ko.OpenCM7.0.V01"]["itemidx"]["w.ko.V01.motorSpeed"].ToString()
				,HomeWindow.jsonDict["ko.OpenCM7.0.V01"]["itemidx"]["w.ko.V01.motorSpeed"].ToString()
				,HomeWindow.jsonDict["ko.OpenCM7.0.V01"]["itemidx"]["w.ko.V01.servoSpeed"].ToString()
				,HomeWindow.jsonDict["ko.OpenCM7.0.V01"]["itemidx"]["w.ko.V01.servoSpeed"].ToString()
				,HomeWindow.jsonDict["ko.OpenCM7.0.V01"]["itemidx"]["w.ko.V01.servoSpeed"].ToString()
				,HomeWindow.jsonDict["ko.OpenCM7.0.V01"]["itemidx"]["w.ko.V01.servoSpeed"].ToString()
			};
			
			for(int i=1;i<=6;i++){		
				controlItem = HWProperty.getCMSingleNode("itemidx", itemidx[i]);
				if(controlItem != null){
					int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
					
					//Motor, Speed 0~255; the servos count again from their own first address
					int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);
					// i = 5 and 6 give servo offsets 2 and 3, so two motors and four servos are
					// zeroed.
					address += (i <= 2 ? i - 1 : i - 3) * length;

					writeDynamixel(length, address, 0);
					Thread.Sleep(10);
				}
			}

			string led_colorId = HomeWindow.jsonDict["ko.OpenCM7.0.V01"]["itemidx"]["w.ko.V01.ledColor"].ToString();
			
			controlItem = HWProperty.getCMSingleNode("itemidx", led_colorId);
			if(controlItem != null){

				int length = int.Parse(controlItem.Attributes.GetNamedItem("length").InnerText);
				
				//LED, 3EA
				int address = int.Parse(controlItem.Attributes.GetNamedItem("address").InnerText);
				// The LEDs sit at consecutive addresses (address + i), not at a length stride,
				// which matches the ledColor write in OpenCM70.
				for(int i = 0;i < 3;i++){
					
					int writeAddress = address + i;
					writeDynamixel(length, writeAddress, 0);
					Thread.Sleep(10);
				}
				Thread.Sleep(10);
			}

			
			Thread.Sleep(50);
			
			//Communication Receive Buffer Initialization
			SerialPortCTRL.ReadExisting();
		}
        // This runs for every platform, including unknown ones, so old readings are dropped on
        // start and on reset_all.
        hashtable.Clear();
    }

    /// <summary>
    /// Widths other than 1, 2 or 4 return TX_ERROR without writing; every write targets
    /// TaskCommanderBase.ID_Controller.
    /// </summary>
    public static COMM_RESULT writeDynamixel(int length, int address, long value)
    {
        COMM_RESULT result = COMM_RESULT.TX_ERROR;
          
        if(length == 1)
        {
            result = DynamixelCTRL.writeByte(TaskCommanderBase.ID_Controller, address, value);
        }   
        else if(length == 2)
        {
            result = DynamixelCTRL.writeWord(TaskCommanderBase.ID_Controller, address, value);
        }
        else if(length == 4)
        {
            result = DynamixelCTRL.writeDWord(TaskCommanderBase.ID_Controller, address, value);
        }

        return result;
    }

    public static COMM_RESULT readDynamixel(int length, int address, ref long value)
    {
        COMM_RESULT result = COMM_RESULT.TX_ERROR;
        
        if (length == 1)
        {
            result = DynamixelCTRL.readByte(TaskCommanderBase.ID_Controller, address, ref value);
        }
        else if (length == 2)
        {
            result = DynamixelCTRL.readWord(TaskCommanderBase.ID_Controller, address, ref value);
        }
        else if (length == 4)
        {
            result = DynamixelCTRL.readDWord(TaskCommanderBase.ID_Controller, address, ref value);
        }

        return result;
    }

	/// <summary>
	/// Reads length raw bytes in one transfer; OpenCM70 uses it for the IR sensor read.
	/// </summary>
	public static COMM_RESULT readDynamixel(int length, int address, ref byte[] data)
	{
		return DynamixelCTRL.read(TaskCommanderBase.ID_Controller, address, length, ref data);
	}

    /// <summary>
    /// Sends only the text plus CRLF, with no status line or headers; write errors are logged, not
    /// rethrown.
    /// </summary>
    private static void sendResponse(String s)
    {
        String crlf = "\r\n";

        String result = string.Empty;

        result += s + crlf;
        
        Byte[] data = Encoding.UTF8.GetBytes(result);

        try
        {
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    public static void errorCheck(COMM_RESULT result)
    {
        // Both TX_SUCCESS and RX_SUCCESS count as success; any other result, including TX_ERROR
        // from an unmatched command, adds one.
        if(result.Equals(COMM_RESULT.TX_SUCCESS) || result.Equals(COMM_RESULT.RX_SUCCESS))
            failCount = 0;
        else
            failCount++;
    }

    /// <summary>
    /// Called from doCommand on the server thread or from elsewhere. Stopping the listener ends a
    /// blocked accept, and start's finally stops it again.
    /// </summary>
    public static void stop()
    {
        run = false;

        if (stream != null)
            stream.Close();
        if (server != null)
            server.Stop();
        if (client != null)
            client.Close();

        connected = false;
    }

    public static bool isCommunicating()
    {
        // Returns false once more than 2000 ms have passed since the last platform command.
        if (DateTime.Now.Subtract(lastDateTime).TotalMilliseconds > 2000)
        {
            return false;
        }
        return true;
    }

    public static bool isConnected()
    {
        return connected;
    }
}
