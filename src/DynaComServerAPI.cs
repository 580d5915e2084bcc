/*
 * Declares shared enums for button, enable and selection states, communication outcomes,
 * instruction and error codes, packet byte offsets, input masks and key handling, motor
 * resolutions and sort orders.
 */
using System;

public enum ButtonState
{
	Idle,
	MouseOvered,
	Pressed
}

public enum EnableState
{
	Enabled,
	Disabled
}

public enum SelectedState
{
	Deselected,
	Selected1,
	Selected2
}

public enum COMM_RESULT
{  
	TX_SUCCESS =0,
	RX_SUCCESS =1,
	TX_FAIL =2,
	RX_FAIL =3,
	TX_ERROR =4,
	RX_WAITING =5,
	RX_TIMEOUT =6,
	RX_CORRUPT =7
};

public enum INSTRUCTION
{		
    PING			= 1,   // INST_PING
    READ			= 2,   // INST_READ 
    WRITE			= 3,   // INST_WRITE
    REG_WRITE		= 4,   // INST_REG_WRITE
    ACTION			= 5,   // INST_ACTION
    FACTORY_RESET	= 6,   // INST_RESET
    REBOOT			= 8,   // INST_REBOOT 
    SYSTEM_WRITE	= 13,
    SYSTEM_WRITE_STREAM = 14, 	// INST_SYSTEM_WRITE_STREAM
    STATUS = 0x55,         // INST_STATUS 
    READ_STREAM = 0x72, 	// INST_READ_STREAM
    WRITE_STREAM = 0x73, 	// INST_DYNAMIXEL_WRITE_STREAM
    SYNC_READ = 0x82,		// INST_SYNC_READ 
    SYNC_WRITE = 0x83,		// INST_SYNC_WRITE
    BULK_READ = 0x92,		// INST_BULK_READ
    BULK_WRITE = 0x93		// INST_BULK_WRITE
};

public enum ERROR
{
	FAIL_ERROR = 1,
	INSTRUCTION_ERROR = 2,
	CRC_ERROR = 3,
	DATA_RANGE_ERROR = 4,
	DATA_LENGTH_ERROR = 5,
	DATA_LIMIT_ERROR = 6
};

/// <summary>
/// Byte offsets into a packet: three header bytes, a reserved byte and the ID, then a 16-bit length
/// stored low byte first, the instruction at 7, and parameters from 8 on.
/// </summary>
public enum PKT_INDEX
{	//index definition
	//byte=[HEADER0, HEADER1, ID, LENGTH,   INSTR, PARA1, ..., CHECKSUM]
	HEADER0 	= 0,
	HEADER1		= 1,
	HEADER2     = 2,
	RESERVED 	= 3,
	ID			= 4,
	LENGTH_L 	= 5, //length lower byte
	LENGTH_H	= 6, //length high byte
	INSTRUCTION	= 7, 
	PARAMETER	= 8, //first parmeter < this is not null variable
};

public enum TaskCommanderType
{
	Unknown = 0,
	OldStyle_String,
	NewStyle_Packet
};

/// <summary>
/// Single flags are powers of two, so each named combination is their bitwise OR, e.g. Press_Drag
/// is 2 | 8 = 10.
/// </summary>
[System.Flags]
public enum EventMask
{
	None  = 0,
	Hover = 1,
	Press = 2,
	Scroll = 4,
	Drag = 8,
	Hover_Press = Hover | Press,
	Hover_Scroll = Hover | Scroll,
	Hover_Drag = Hover | Drag,
	Press_Scroll = Press | Scroll,
	Press_Drag = Press | Drag,
	Scroll_Drag = Scroll | Drag,
	Hover_Press_Scroll = Hover | Press | Scroll,
	Press_Scroll_Drag = Press | Scroll | Drag,
	Scroll_Drag_Hover = Scroll | Drag | Hover,
	All = Hover | Press | Scroll | Drag
}

/// <summary>
/// Alt, Ctrl and Shift are decimal 1, 10 and 100, which share no set bits, so each combination
/// equals their sum, e.g. Alt_Ctrl_Shift is 111.
/// </summary>
[Flags]
public enum KeyCombine
{
	None = 0,
	Alt = 1,
	Ctrl = 10,
	Shift = 100,
	Alt_Ctrl = Alt | Ctrl,
	Alt_Shift = Alt | Shift,
	Ctrl_Shift = Ctrl | Shift,
	Alt_Ctrl_Shift = Alt | Ctrl | Shift
}

public enum KeyOption
{
	None = 0,
	Down,
	Press,
	Up

}

public enum Address_Controller
{
	ControllerMode = 21
}

/// <summary>
/// Each value is two raised to the bit count in its name, e.g. Bits10 is 2^10 = 1024.
/// </summary>
public enum MotorResolution
{
	Bits9		= 512,
	Bits10	= 1024,
	Bits11	= 2048,
	Bits12	= 4096
}

public enum SortOrder
{
	None,
	AscendingString,
	DesendingString,
	AscendingInt,
	DesendingInt,
	AscendingFloat,
	DesendingFloat
}
