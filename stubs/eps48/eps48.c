/*
 * Stand-in for eps48.dll, the serial card terminal driver (ANSI exports) that 008's Bankomat
 * P/Invokes, and for the card terminal behind it. Built as libeps48.so, which Mono finds for
 * DllImport("eps48.dll") beside the assemblies.
 *
 * It keeps the line state (not initialised, protocol stopped, line closed, line open) and a queue
 * of the records the terminal sends back. A payment request ("A" or "E", the amount in cents in
 * characters 4..11, one character at 12) is answered with a "P" record and a "J" journal record
 * computed from it; any other record gets an "M" record and a "J" journal record as the Bankomat
 * code's comments describe. No serial port is opened: the terminal is simulated here.
 */
#include <stdio.h>
#include <string.h>
#include <stdlib.h>
#include <time.h>
#include <sys/stat.h>

#define NO_ERROR                 0
#define LINE_OPEN                1
#define LINE_NO_INIT            (-1)
#define LINE_NO_PROT            (-2)
#define LINE_CLOSED             (-4)
#define E_STARTPROT             (-10)
#define E_PROT_ALREADY_STARTED  (-11)
#define E_UNKNOWN_PORT          (-30)
#define E_UNKNOWN_BAUDRATE      (-31)
#define FIFO_OPEN_ERROR         (-300)

#define SEND_OK                  0
#define SEND_NOK                (-1)

#define MAX_RECORDS 32
#define MAX_RECORD  1024
#define TERMINAL_ID "03120001"

static int initialised = 0;
static int started = 0;
static int line_open = 0;
static char records[MAX_RECORDS][MAX_RECORD];
static int first = 0, count = 0;
static int receipt_no = 0;

static void queue_record(const char *record)
{
	if (count == MAX_RECORDS)
		return;
	strncpy(records[(first + count) % MAX_RECORDS], record, MAX_RECORD - 1);
	records[(first + count) % MAX_RECORDS][MAX_RECORD - 1] = '\0';
	count++;
}

static int valid_baudrate(int baud)
{
	return baud == 1200 || baud == 2400 || baud == 4800 || baud == 9600 || baud == 19200;
}

short EPS48_InitProt(short port, short baud)
{
	if (started)
		return E_PROT_ALREADY_STARTED;
	if (port < 1 || port > 255)
		return E_UNKNOWN_PORT;
	if (!valid_baudrate(baud))
		return E_UNKNOWN_BAUDRATE;
	initialised = 1;
	return NO_ERROR;
}

/* The work directory (where the driver keeps its FIFO buffers) comes without a terminating null. */
short EPS48_InitProtEx(short port, short baud, const char *work_dir, short len)
{
	char dir[1024];
	struct stat st;
	short res = EPS48_InitProt(port, baud);

	if (res != NO_ERROR)
		return res;
	if (len < 0 || len >= (short)sizeof(dir))
		len = 0;
	memcpy(dir, work_dir, len);
	dir[len] = '\0';
	if (stat(dir, &st) != 0 || !S_ISDIR(st.st_mode))
	{
		initialised = 0;
		return FIFO_OPEN_ERROR;
	}
	return NO_ERROR;
}

short EPS48_StartProt(void)
{
	if (!initialised)
		return E_STARTPROT;
	if (started)
		return E_PROT_ALREADY_STARTED;
	started = 1;
	line_open = 0;
	return NO_ERROR;
}

short EPS48_StopProt(void)
{
	if (!started)
		return LINE_NO_PROT;
	started = 0;
	line_open = 0;
	count = 0;
	return NO_ERROR;
}

short EPS48_GetStatus(short *receive_count, short *send_count)
{
	*receive_count = (short)count;
	*send_count = 0;
	if (!initialised)
		return LINE_NO_INIT;
	if (!started)
		return LINE_NO_PROT;
	return line_open ? LINE_OPEN : LINE_CLOSED;
}

void EPS48_SetStatus(short status)
{
	if (started)
		line_open = (status == 1);
}

static void answer_payment(const char *req, struct tm *now)
{
	char record[MAX_RECORD];
	char digits[9];
	long cents;

	memcpy(digits, req + 4, 8);
	digits[8] = '\0';
	cents = atol(digits);
	receipt_no = (receipt_no + 1) % 10000;
	snprintf(record, sizeof(record),
		"P000%s%04d0000 %d%03d%04d %02d%02d    %02d%02d%02dB-K: E%7ld,%02ld%c",
		TERMINAL_ID, receipt_no, (now->tm_year + 1900) % 10, now->tm_yday + 1, receipt_no,
		now->tm_hour, now->tm_min, now->tm_year % 100, now->tm_mon + 1, now->tm_mday,
		cents / 100, cents % 100, req[12]);
	queue_record(record);
	snprintf(record, sizeof(record), "J000BEZ     %s  %.6s,%.2s BC92\n P=00 %02d%02d%02d\n",
		TERMINAL_ID, req + 4, req + 10, now->tm_hour, now->tm_min, now->tm_sec);
	queue_record(record);
}

static void answer_other(const char *req, struct tm *now)
{
	char record[MAX_RECORD];

	receipt_no = (receipt_no + 1) % 10000;
	snprintf(record, sizeof(record),
		"M002%cMASTERCARD          **** **** **** 3456  %02d/%02d2123456789       06123456000006AZ6099B E Z A H L T       %.7s000000000000000BEZAHLT!        0150",
		req[7], now->tm_mon + 1, (now->tm_year + 2) % 100, req + 8);
	queue_record(record);
	snprintf(record, sizeof(record), "J000JOURNALSATZ      NUMMER: %06d  \nZEIT  %02d%02d%02d     DATUM  %02d%02d%02d   \n",
		receipt_no, now->tm_hour, now->tm_min, now->tm_sec, now->tm_year % 100, now->tm_mon + 1, now->tm_mday);
	queue_record(record);
}

short EPS48_Send(const char *data, short len)
{
	char req[MAX_RECORD];
	time_t t = time(NULL);
	struct tm *now = localtime(&t);

	if (!started || !line_open || len <= 0)
		return SEND_NOK;
	if (len >= MAX_RECORD)
		len = MAX_RECORD - 1;
	/* Short records are padded with blanks to the fields the answers are built from. */
	memset(req, ' ', sizeof(req));
	memcpy(req, data, len);
	req[MAX_RECORD - 1] = '\0';
	if ((req[0] == 'A' || req[0] == 'E') && len >= 13)
		answer_payment(req, now);
	else
		answer_other(req, now);
	return SEND_OK;
}

short EPS48_Receive(char *buffer, short len)
{
	int n;

	if (!started || !line_open)
		return LINE_CLOSED;
	if (count == 0 || len <= 0)
		return 0;
	strncpy(buffer, records[first], len - 1);
	buffer[len - 1] = '\0';
	n = (int)strlen(buffer);
	first = (first + 1) % MAX_RECORDS;
	count--;
	return (short)n;
}
