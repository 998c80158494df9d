/*
 * Stand-in for the label scale: listens on the ip and port it is given, prints each record that
 * the SMScaleAPI stand-in sends as the line it came in, and answers 6 (received) to each.
 * Usage: scale <ip> <port>
 */
#include <arpa/inet.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/socket.h>
#include <unistd.h>

int main(int argc, char **argv)
{
	struct sockaddr_in addr = { .sin_family = AF_INET };
	char line[1024];
	int one = 1, server;

	if (argc < 3 || inet_pton(AF_INET, argv[1], &addr.sin_addr) != 1) {
		fprintf(stderr, "usage: scale <ip> <port>\n");
		return 2;
	}
	addr.sin_port = htons(atoi(argv[2]));
	server = socket(AF_INET, SOCK_STREAM, 0);
	setsockopt(server, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
	if (bind(server, (struct sockaddr *)&addr, sizeof addr) < 0 || listen(server, 4) < 0) {
		perror("scale");
		return 1;
	}
	setvbuf(stdout, NULL, _IOLBF, 0);
	printf("scale listening on %s:%s\n", argv[1], argv[2]);
	for (;;) {
		int client = accept(server, NULL, NULL);
		FILE *in = fdopen(client, "r");

		while (fgets(line, sizeof line, in)) {
			fputs(line, stdout);
			send(client, "\6", 1, MSG_NOSIGNAL);
		}
		fclose(in);
	}
}
