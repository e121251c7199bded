# make test: builds and runs the tests; make run: starts the program on a stand-in reader (see README.md)
PTYFIX = $(CURDIR)/stubs/ptyfix.so
EXE = $(CURDIR)/src/V8-Customizer/bin/Debug/net48/V8-Customizer.exe
export ALSA_CONFIG_PATH = $(CURDIR)/stubs/asound.conf

$(PTYFIX): stubs/ptyfix.c
	gcc -shared -fPIC -O2 -o $@ $< -ldl

test: $(PTYFIX)
	LD_PRELOAD=$(PTYFIX) xvfb-run -a dotnet test V8-Customizer.slnx

run: $(PTYFIX)
	dotnet build V8-Customizer.slnx
	mkdir -p run
	cd run && printf 'USB\\VID_10C4&PID_EA60\\0001\tSilicon Labs CP210x USB to UART Bridge (COM3)\n' > pnp-entities.txt && \
	LD_PRELOAD=$(PTYFIX) python3 ../stubs/rt100v8.py COM3 mono $(EXE)

.PHONY: test run
