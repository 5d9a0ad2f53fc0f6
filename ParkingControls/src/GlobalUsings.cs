// The setup program names the access-control item type A.AccessLevel plainly in files that import no A.
global using AccessLevel = A.AccessLevel;
