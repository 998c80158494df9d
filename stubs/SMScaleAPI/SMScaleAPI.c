/*
 * Stand-in for the scale maker's native library SMScaleAPI.dll, with only the entries that
 * digconsole calls. It speaks to the stand-in scale (scale.c) over TCP: one text line a record,
 * answered by one byte.
 */
#include <arpa/inet.h>
#include <stdio.h>
#include <sys/socket.h>
#include <unistd.h>

/* digconsole's PluFIle, field for field. */
typedef struct {
	int PLUNo, WeightUnit, UPriceOverride, UPrice, MG, Cost, LabelFormat1, BarFormat, EANFlags;
	struct { char ItemCode[10]; int BarCodeType, BarRightData; } EAN_Data;
	struct { int MutilBarFunc; char MutilBarData[16]; int MutilBarType; } MBarcode1;
	struct { int TwsFontSize; char TxtValue[64]; } Commodity[1];
	int SBDate, UBDate;
} PluFIle;

/* Returns the connected socket, or -1. */
int ConnectScale(const char *ip, int port)
{
	struct sockaddr_in addr = { .sin_family = AF_INET, .sin_port = htons(port) };
	int sock;

	if (inet_pton(AF_INET, ip, &addr.sin_addr) != 1 || (sock = socket(AF_INET, SOCK_STREAM, 0)) < 0)
		return -1;
	if (connect(sock, (struct sockaddr *)&addr, sizeof addr) < 0) {
		close(sock);
		return -1;
	}
	return sock;
}

/* Sends the record as one line and returns the byte the scale answers, or -1. */
int SendLPlu(int sock, const PluFIle *p)
{
	char line[512];
	unsigned char answer;
	int n = snprintf(line, sizeof line,
		"PLUNo=%d WeightUnit=%d UPriceOverride=%d UPrice=%d MG=%d Cost=%d LabelFormat1=%d"
		" BarFormat=%d EANFlags=%d ItemCode=%.10s BarCodeType=%d BarRightData=%d MutilBarFunc=%d"
		" MutilBarData=%.16s MutilBarType=%d TwsFontSize=%d Name=%.64s SBDate=%d UBDate=%d\n",
		p->PLUNo, p->WeightUnit, p->UPriceOverride, p->UPrice, p->MG, p->Cost, p->LabelFormat1,
		p->BarFormat, p->EANFlags, p->EAN_Data.ItemCode, p->EAN_Data.BarCodeType,
		p->EAN_Data.BarRightData, p->MBarcode1.MutilBarFunc, p->MBarcode1.MutilBarData,
		p->MBarcode1.MutilBarType, p->Commodity[0].TwsFontSize, p->Commodity[0].TxtValue,
		p->SBDate, p->UBDate);

	if (send(sock, line, n, MSG_NOSIGNAL) != n || recv(sock, &answer, 1, 0) != 1)
		return -1;
	return answer;
}

int CloseConnect(int sock)
{
	return close(sock);
}
