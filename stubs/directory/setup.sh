#!/usr/bin/env bash
# STAND-IN for the Active Directory domain controller: Debian's slapd serving ldap://localhost
# with one domain (corp.local), a user with a password and a few computer objects (name,
# objectGUID, operatingSystem). The domain and computer names are pointed at this machine in
# /etc/hosts, so pings and LDAP paths reach it. Run as root; it restarts the directory anew.
# User names are the DNs the directory binds with, e.g. cn=Administrator,cn=Users,dc=corp,dc=local.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
data=${DIRECTORY_DATA:-/tmp/directory-standin}
password=${DIRECTORY_PASSWORD:-Passw0rd!}
computers=${DIRECTORY_COMPUTERS:-PC01 PC02 PC03}

command -v slapd >/dev/null || DEBIAN_FRONTEND=noninteractive apt-get install -y -qq slapd ldap-utils >/dev/null
# Any slapd on this machine (an earlier stand-in, or the package's own service) gives way.
pkill -x slapd && sleep 1 || true
rm -rf "$data" && mkdir -p "$data/db"

names="corp.local dc01.corp.local dc01"
for c in $computers; do names="$names ${c,,}.corp.local ${c,,}"; done
grep -q "# directory stand-in" /etc/hosts || echo "127.0.0.1 $names # directory stand-in" >> /etc/hosts

cat > "$data/slapd.conf" <<CONF
include $here/ad-mini.schema
pidfile $data/slapd.pid
modulepath /usr/lib/ldap
moduleload back_mdb
defaultsearchbase "dc=corp,dc=local"
access to attrs=userPassword by anonymous auth by * none
access to * by * read
database mdb
suffix "dc=corp,dc=local"
rootdn "cn=admin,dc=corp,dc=local"
directory $data/db
CONF

{
  printf 'dn: dc=corp,dc=local\nobjectClass: domainDNS\ndc: corp\nname: corp\n\n'
  printf 'dn: cn=Users,dc=corp,dc=local\nobjectClass: container\ncn: Users\n\n'
  printf 'dn: cn=Computers,dc=corp,dc=local\nobjectClass: container\ncn: Computers\n\n'
  printf 'dn: cn=Administrator,cn=Users,dc=corp,dc=local\nobjectClass: user\ncn: Administrator\nsAMAccountName: Administrator\nuserPassword: %s\n\n' "$password"
  for c in $computers; do
    guid=$(python3 -c 'import uuid,base64;print(base64.b64encode(uuid.uuid4().bytes_le).decode())')
    printf 'dn: cn=%s,cn=Computers,dc=corp,dc=local\nobjectClass: computer\ncn: %s\nname: %s\nsAMAccountName: %s$\nobjectGUID:: %s\noperatingSystem: Windows 11 Pro\n\n' "$c" "$c" "$c" "$c" "$guid"
  done
} > "$data/data.ldif"
slapadd -q -f "$data/slapd.conf" -l "$data/data.ldif"
slapd -f "$data/slapd.conf" -h "ldap://localhost:389/"
for i in $(seq 50); do ldapsearch -x -H ldap://localhost -LLL -b dc=corp,dc=local -s base dn >/dev/null 2>&1 && break; sleep 0.2; done
echo "directory stand-in: ldap://localhost, domain corp.local, user cn=Administrator,cn=Users,dc=corp,dc=local, computers: $computers"
