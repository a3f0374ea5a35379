#!/usr/bin/env bash
# Installs the TrueType fonts the Syncfusion PDF stand-in draws its standard fonts with, only when missing.
set -euo pipefail
if ! find /usr/share/fonts \( -name DejaVuSerif.ttf -o -name LiberationSerif-Regular.ttf \) 2>/dev/null | grep -q . ||
   ! find /usr/share/fonts \( -name DejaVuSans.ttf -o -name LiberationSans-Regular.ttf \) 2>/dev/null | grep -q .; then
  SUDO=""; [ "$(id -u)" -ne 0 ] && SUDO=sudo
  $SUDO apt-get update -qq && DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y -qq fonts-dejavu-core >/dev/null
fi
